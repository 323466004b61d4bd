/*
 * Checks the projectile program's printed endpoint against closed-form motion, and checks the
 * zero-step case.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests;

public class ProjectileTests
{
    [Fact]
    public void RunPrintsTheClosedFormEndpointAndItsTime()
    {
        string output = Start.Run(typeof(Verlet).Assembly, out _);

        Match end = Regex.Match(output, @"^Współrzędne końcowe: x = (\S+), y = (\S+)\r?\nCzas wykonania: \d+\.0{6} ms\r?\n$");
        Assert.True(end.Success, output);
        // With dt 0.01 and 1000 steps, t = 10, so x = 200 and y = 100 - 490.5 = -390.5. Velocity
        // Verlet is exact under constant acceleration, so 1e-6 is enough.
        double t = Verlet.dt * Verlet.numSteps;
        Assert.Equal(20 * t, double.Parse(end.Groups[1].Value, CultureInfo.InvariantCulture), 1e-6);
        Assert.Equal(10 * t - 9.81 * t * t / 2, double.Parse(end.Groups[2].Value, CultureInfo.InvariantCulture), 1e-6);
    }

    [Fact]
    public void NoStepsGiveBackPositionAndVelocity()
    {
        // Zero steps must give the position of the first state and the velocity of the second.
        Verlet.State state = Verlet.simulateProjectileMotion(new Verlet.State(1, 2, 3, 4), new Verlet.State(5, 6, 7, 8), 0.01, 0);

        Assert.Equal(new Verlet.State(1, 2, 7, 8), state);
    }
}
