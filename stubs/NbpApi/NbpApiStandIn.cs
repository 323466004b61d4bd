// Stand-in for the NBP web API (api.nbp.pl), which this machine can't reach: it serves the one call
// that 003_part makes. GET /api/exchangerates/tables/{letter}/ (any query) answers with a JSON array
// holding the table of that letter with the newest effectiveDate in FILE; any other path, or a
// letter that FILE lacks, gets 404. FILE is a JSON array of rate tables in the service's own format,
// read at each request. Start: dotnet run --project stubs/NbpApi -- PORT FILE
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

public static class NbpApiStandIn
{
    static void Main(string[] args)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            JsonNode table = null;
            if (context.Request.HttpMethod == "GET" && parts.Length == 4 && parts[0] == "api" && parts[1] == "exchangerates" && parts[2] == "tables")
            {
                table = JsonNode.Parse(File.ReadAllText(args[1])).AsArray()
                    .Where(t => string.Equals((string)t["table"], parts[3], StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(t => (string)t["effectiveDate"], StringComparer.Ordinal)
                    .FirstOrDefault();
            }
            byte[] body;
            if (table == null)
            {
                context.Response.StatusCode = 404;
                context.Response.ContentType = "text/plain; charset=utf-8";
                body = Encoding.UTF8.GetBytes("Not Found");
            }
            else
            {
                context.Response.ContentType = "application/json";
                body = Encoding.UTF8.GetBytes("[" + table.ToJsonString() + "]");
            }
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
