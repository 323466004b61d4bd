/*
 * Runs a projectile simulation: Run builds a start state, steps it a fixed number of times with
 * Verlet.calculateNextState, times the work with a stopwatch and prints the final x and y and the
 * elapsed milliseconds. State is a four-number record of position and velocity with value equality
 * and ordering. SimulationStepper runs the stepping loop. The public Verlet properties only read
 * the fields that Run stores in SimulationRunner, so they return null until Run has been called.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Microsoft.FSharp.Core;

static partial class Verlet {
    public static Verlet.State simulateProjectileMotion(Verlet.State initialPosition, Verlet.State initialVelocity, double dt, int numSteps) {
        // Only x and y of the position argument and vx and vy of the velocity argument are used,
        // so with Run's inputs the start state is (0, 0, 20, 10), and stepping begins at step 0.
        return new SimulationStepper(dt, numSteps).Invoke(new Verlet.State(initialPosition.x, initialPosition.y, initialVelocity.vx, initialVelocity.vy), 0);
    }

    public static Stopwatch stopwatch {
        get {
            return Projectile.SimulationRunner.Timer;
        }
    }

    public static Verlet.State initialPosition {
        get {
            return Projectile.SimulationRunner.InitialPosition;
        }
    }

    public static Verlet.State initialVelocity {
        get {
            return Projectile.SimulationRunner.InitialVelocity;
        }
    }

    public static Verlet.State finalState {
        get {
            return Projectile.SimulationRunner.FinalState;
        }
    }

    /// <summary>
    /// The properties have no setters, and in the code here the fields are assigned only in the
    /// constructor.
    /// </summary>
    [Serializable]
    public sealed class State : IEquatable<Verlet.State>, IComparable<Verlet.State>, IComparable {
        internal double positionX;
        internal double positionY;
        internal double velocityX;
        internal double velocityY;

        public double x {
            get { return positionX; }
        }

        public double y {
            get { return positionY; }
        }

        public double vx {
            get { return velocityX; }
        }

        public double vy {
            get { return velocityY; }
        }

        public State(double x, double y, double vx, double vy) {
            positionX = x;
            positionY = y;
            velocityX = vx;
            velocityY = vy;
        }

        public override string ToString() {
            // Doubled braces print literal braces, and the invariant culture keeps '.' as the
            // decimal separator.
            return string.Format(CultureInfo.InvariantCulture, "{{ x = {0}\n  y = {1}\n  vx = {2}\n  vy = {3} }}", positionX, positionY, velocityX, velocityY);
        }

        /// <summary>
        /// Orders by x, then y, then vx, then vy, so (1, 9, 0, 0) sorts before (2, 0, 0, 0) because
        /// x decides first; a null argument sorts before any instance.
        /// </summary>
        public int CompareTo(Verlet.State obj) {
            if (obj == null) {
                return 1;
            }
            int result = positionX.CompareTo(obj.positionX);
            if (result != 0) {
                return result;
            }
            result = positionY.CompareTo(obj.positionY);
            if (result != 0) {
                return result;
            }
            result = velocityX.CompareTo(obj.velocityX);
            if (result != 0) {
                return result;
            }
            return velocityY.CompareTo(obj.velocityY);
        }

        public int CompareTo(object obj) {
            // An object that is not a State makes the cast throw InvalidCastException, while null
            // passes through and returns 1.
            return CompareTo((Verlet.State)obj);
        }

        public bool Equals(Verlet.State obj) {
            // double.Equals treats NaN as equal to NaN, unlike ==, which keeps equality consistent
            // with GetHashCode.
            return obj != null
                && positionX.Equals(obj.positionX)
                && positionY.Equals(obj.positionY)
                && velocityX.Equals(obj.velocityX)
                && velocityY.Equals(obj.velocityY);
        }

        public override bool Equals(object obj) {
            Verlet.State other = obj as Verlet.State;
            return other != null && Equals(other);
        }

        public override int GetHashCode() {
            return HashCode.Combine(positionX, positionY, velocityX, velocityY);
        }
    }

    [Serializable]
    internal sealed class SimulationStepper : OptimizedClosures.FSharpFunc<Verlet.State, int, Verlet.State> {
        public double dt;
        public int numSteps;

        internal SimulationStepper(double dt, int numSteps) {
            this.dt = dt;
            this.numSteps = numSteps;
        }

        /// <summary>
        /// The loop applies numSteps minus step updates; from step 0 with numSteps 3 it calls
        /// calculateNextState three times, and with numSteps 0 or less it returns the state
        /// unchanged.
        /// </summary>
        public override Verlet.State Invoke(Verlet.State state, int step) {
            while (true) {
                if (step >= numSteps) {
                    return state;
                }
                state = Verlet.calculateNextState(state, dt);
                step = step + 1;
            }
        }
    }
}

namespace Projectile {
    internal static class SimulationRunner {
        internal static Stopwatch Timer;

        internal static Verlet.State InitialPosition;

        internal static Verlet.State InitialVelocity;

        internal static Verlet.State FinalState;

        public static void Run() {
            // Timing starts before the states are built, so the measured time includes their
            // construction as well as the simulation.
            Timer = Stopwatch.StartNew();
            InitialPosition = new Verlet.State(0, 0, 20, 10);
            InitialVelocity = new Verlet.State(0, 0, 20, 10);
            FinalState = Verlet.simulateProjectileMotion(InitialPosition, InitialVelocity, Verlet.dt, Verlet.numSteps);

            // Stopping here keeps the console output out of the measured time.
            Timer.Stop();
            // F6 prints each coordinate with six decimal places.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Współrzędne końcowe: x = {0:F6}, y = {1:F6}", FinalState.x, FinalState.y));
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Czas wykonania: {0:F6} ms", Timer.ElapsedMilliseconds));
        }
    }
}
