/*
 * Runs the startup program inside a temporary working directory. It checks the encrypt-and-decrypt
 * round trip and the error shown when the input is missing.
 */
extern alias Startup;

using System;
using System.IO;
using System.Text;
using Xunit;

namespace Tests;

public class StartupTests : IDisposable
{
    /// <summary>
    /// Where backslash is not a path separator, this whole string is a single file name in the
    /// current directory.
    /// </summary>
    const string Input = @"P:\kurs c#\kod\szyfr.txt";
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    readonly string before = Environment.CurrentDirectory;

    public StartupTests()
    {
        // Relative paths now resolve inside the temporary folder, which Dispose deletes
        // recursively.
        Environment.CurrentDirectory = folder;
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = before;
        Directory.Delete(folder, true);
    }

    [Fact]
    public void RoundTripWritesEncryptedAndEqualDecryptedFile()
    {
        byte[] text = Encoding.UTF8.GetBytes("Zażółć gęślą jaźń\nŁódź, Kraków\n");
        File.WriteAllBytes(Input, text);

        string output = Start.Run(typeof(Startup::Program).Assembly, out _);

        Assert.Contains("Plik odszyfrowany pomyślnie zapisany.", output);
        // szyfr1 must differ from the input, and szyfr2 must match it byte for byte, multibyte
        // UTF-8 included.
        Assert.NotEqual(text, File.ReadAllBytes(@"P:\kurs c#\kod\szyfr1.txt"));
        Assert.Equal(text, File.ReadAllBytes(@"P:\kurs c#\kod\szyfr2.txt"));
    }

    [Fact]
    public void MissingInputPrintsOneErrorAndWritesNothing()
    {
        string output = Start.Run(typeof(Startup::Program).Assembly, out _);

        string[] lines = output.TrimEnd().Split('\n');
        Assert.Equal(2, lines.Length);
        Assert.StartsWith("Wystąpił błąd: ", lines[1]);
        // The error must stop the program before it writes any file.
        Assert.Empty(Directory.GetFiles(folder));
    }
}
