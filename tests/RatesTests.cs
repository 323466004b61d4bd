extern alias Rates;

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Tests;

public class RatesTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own temporary file.
    /// </summary>
    readonly string tables = Path.GetTempFileName();

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("NBP_API_URL", null);
        File.Delete(tables);
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Binding to port 0 lets the OS pick a free port. The port is released before it is
        // returned, so it is only likely to still be free when it is used.
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static string RunRates(int port)
    {
        Environment.SetEnvironmentVariable("NBP_API_URL", $"http://127.0.0.1:{port}/api/exchangerates/tables/A/?format=json");
        string output = Start.Run(typeof(Rates::Program).Assembly, out object exitCode);
        // The exit code must be 0 even when the service cannot be reached.
        Assert.Equal(0, exitCode);
        return output;
    }

    [Fact]
    public void PrintsTheNewestTableA()
    {
        File.WriteAllText(tables, """
            [{"table":"A","no":"237/A/NBP/2026","effectiveDate":"2026-12-09","rates":[{"currency":"euro","code":"EUR","mid":4.2301}]},
             {"table":"A","no":"238/A/NBP/2026","effectiveDate":"2026-12-10","rates":[{"currency":"dolar amerykański","code":"USD","mid":3.6412},{"currency":"euro","code":"EUR","mid":4.2207}]}]
            """);
        int port = FreePort();
        var standIn = new Thread(() => typeof(NbpApiStandIn).Assembly.EntryPoint.Invoke(null, new object[] { new[] { port.ToString(), tables } })) { IsBackground = true };
        standIn.Start();
        // No probing connection: one that reaches HttpListener while Start is still running
        // crashes it. Ready is listening and then waiting in GetContext.
        SpinWait.SpinUntil(() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == port)
            && standIn.ThreadState.HasFlag(ThreadState.WaitSleepJoin), 10000);

        string output = RunRates(port);

        // Rates print in file order with six decimals, so 3.6412 becomes 3.641200. CRLF is
        // normalised to LF before the comparison.
        Assert.Equal("Tabela: A, Nr: 238/A/NBP/2026, Data: 2026-12-10\n"
            + "Waluta: dolar amerykański, Kod: USD, Kurs średni: 3.641200\n"
            + "Waluta: euro, Kod: EUR, Kurs średni: 4.220700\n", output.Replace("\r\n", "\n"));
    }

    [Fact]
    public void UnreachableServicePrintsErrorThenNoData()
    {
        string[] lines = RunRates(FreePort()).TrimEnd().Split('\n');

        Assert.Equal(2, lines.Length);
        Assert.StartsWith("Wystąpił błąd: ", lines[0]);
        Assert.Equal("Brak danych o kursach walut.", lines[1].TrimEnd('\r'));
    }
}
