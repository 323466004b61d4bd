/*
 * Runs the Arrays program's entry point and checks its printed timings and its random-array
 * helper.
 */
extern alias Arrays;

using System.Text.RegularExpressions;
using Xunit;

namespace Tests;

public class ArraysTests
{
    [Fact]
    public void RunPrintsConcurrentThenParallelTiming()
    {
        string output = Start.Run(typeof(Arrays::Program).Assembly, out _);

        // The pattern is anchored at both ends, so the output must be exactly these two lines,
        // with the concurrent timing first.
        Assert.Matches(@"^Czas wykonania programu współbieżnego: \d+\.\d+ sekundy\r?\nCzas wykonania programu równoległego: \d+\.\d+ sekundy\r?\n$", output);
    }

    [Fact]
    public void RandomArrayHoldsNValuesFrom0To99()
    {
        int[] values = Arrays::Program.generujLosowaTablice(500);

        Assert.Equal(500, values.Length);
        Assert.All(values, v => Assert.InRange(v, 0, 99));
    }
}
