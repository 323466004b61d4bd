static partial class Verlet {
    public static double dt {
        get { return 0.01; }
    }

    public static int numSteps {
        get { return 1000; }
    }

    /// <summary>
    /// One velocity-Verlet step under gravity alone (ax = 0, ay = -g); no drag and no ground.
    /// </summary>
    public static Verlet.State calculateNextState(Verlet.State state, double dt) {
        double g = 9.81;
        double ax = 0.0;
        double ay = -g;
        return new Verlet.State(state.x + state.vx * dt + 0.5 * ax * dt * dt, state.y + state.vy * dt + 0.5 * ay * dt * dt, state.vx + ax * dt, state.vy + ay * dt);
    }
}
