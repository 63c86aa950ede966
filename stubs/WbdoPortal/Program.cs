// Stand-in for the WBDO dealer portal (outside; it cannot be had here): a page for each dealer
// vehicle (?d=dealer code&v=vehicle name) that shows the wholesale commitments last sent to it and
// takes new ones by POST, as JSON [{"Entity": "…", "Count": n}]. It keeps them in memory.
// Start: dotnet run --project stubs/WbdoPortal -- http://127.0.0.1:5091/ (the default), and set
// WbdoUrl in Posh's appsettings.json to that address.
using System.Net;
using System.Text;
using System.Text.Json;

var prefix = args.FirstOrDefault() ?? "http://127.0.0.1:5091/";
var commitments = new Dictionary<string, Commitment[]>();
using var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"WBDO portal stand-in on {prefix}");

while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    var dealer = request.QueryString["d"];
    var vehicle = request.QueryString["v"];
    var key = $"{dealer} {vehicle}";
    var (status, type, body) = (200, "text/plain", "");
    if (string.IsNullOrEmpty(dealer) || string.IsNullOrEmpty(vehicle))
        (status, body) = (404, "A vehicle page needs ?d=dealer code&v=vehicle name.");
    else if (request.HttpMethod == "POST")
    {
        var sent = JsonSerializer.Deserialize<Commitment[]>(request.InputStream) ?? [];
        if (sent.Any(c => string.IsNullOrEmpty(c.Entity) || c.Count < 0))
            (status, body) = (400, "Each commitment needs an entity and a count of zero or more.");
        else
        {
            commitments[key] = sent;
            body = $"{sent.Length} commitments taken for {key}";
        }
    }
    else
        (type, body) = ("text/html", $"<html><body><h1>{WebUtility.HtmlEncode(key)}</h1><table><tr><th>Entity</th><th>Committed</th></tr>"
            + string.Concat(commitments.GetValueOrDefault(key, []).Select(c => $"<tr><td>{WebUtility.HtmlEncode(c.Entity)}</td><td>{c.Count}</td></tr>"))
            + "</table></body></html>");

    Console.WriteLine($"{request.HttpMethod} {request.Url} -> {status}");
    var bytes = Encoding.UTF8.GetBytes(body);
    context.Response.StatusCode = status;
    context.Response.ContentType = type + "; charset=utf-8";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}

record Commitment(string Entity, int Count);
