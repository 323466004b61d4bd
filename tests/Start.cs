using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

static class Start
{
    /// <summary>
    /// Runs a program's own entry point with the console swapped for a writer, and gives back what
    /// it printed and what it returned.
    /// </summary>
    public static string Run(Assembly program, out object exitCode)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            exitCode = program.EntryPoint.Invoke(null, new object[] { new string[0] });
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
