// Stand-in for Posh's update host (outside; it cannot be had here). It serves a folder of releases
// named Posh-<version>.<extension>: GET latest answers the newest, as
// {"Version": "1.2.0", "Url": "<address>files/Posh-1.2.0.zip"}, and GET files/<name> sends that file.
// Start: dotnet run --project stubs/UpdateHost -- <releases folder> [http://127.0.0.1:5092/], and set
// UpdateUrl in Posh's appsettings.json to that address.
using System.Net;
using System.Text.Json;

var folder = Path.GetFullPath(args.FirstOrDefault() ?? ".");
var prefix = args.Skip(1).FirstOrDefault() ?? "http://127.0.0.1:5092/";
using var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Update host stand-in on {prefix}, serving {folder}");

while (true)
{
    var context = listener.GetContext();
    var path = context.Request.Url!.AbsolutePath.Substring(new Uri(prefix).AbsolutePath.Length);
    var releases = Directory.GetFiles(folder, "Posh-*")
        .Select(file => (file, version: Version.TryParse(Path.GetFileNameWithoutExtension(file)["Posh-".Length..], out var v) ? v : null))
        .Where(x => x.version != null)
        .OrderByDescending(x => x.version)
        .ToArray();
    byte[] body = null;
    if (path == "latest" && releases.Length > 0)
        body = JsonSerializer.SerializeToUtf8Bytes(new { Version = releases[0].version.ToString(), Url = prefix + "files/" + Path.GetFileName(releases[0].file) });
    else if (path.StartsWith("files/") && releases.FirstOrDefault(x => Path.GetFileName(x.file) == path["files/".Length..]).file is { } file)
        body = File.ReadAllBytes(file);

    Console.WriteLine($"GET {path} -> {(body == null ? 404 : 200)}");
    context.Response.StatusCode = body == null ? 404 : 200;
    if (body != null)
        context.Response.OutputStream.Write(body);
    context.Response.Close();
}
