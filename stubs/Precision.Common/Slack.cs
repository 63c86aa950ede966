// Stand-in for Precision.Common.Slack, the maker's Slack client (not served by any registry):
// posts block messages and text files through Slack's Web API with the HttpClient it is given.
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Precision.Common.Slack;

/// <summary>Remembers the last message posted, so a file sent after it lands in its thread.</summary>
public class SlackCachedMessage
{
    internal string? Channel { get; set; }
    internal string? ThreadTimestamp { get; set; }
}

public class SlackHttpClient
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<SlackHttpClient> _logger;
    private readonly SlackCachedMessage _cache;

    public SlackHttpClient(HttpClient httpClient, ILogger<SlackHttpClient> logger, SlackCachedMessage cache)
    {
        _httpClient = httpClient;
        _logger = logger;
        _cache = cache;
    }

    public SlackMessage NewMessage(string channel) => new(this, channel);

    internal async Task Post(SlackMessage message)
    {
        var response = await PostForm("chat.postMessage", new()
        {
            ["channel"] = message.Channel,
            ["blocks"] = JsonConvert.SerializeObject(message.Layout)
        });
        _cache.Channel = response.Value<string>("channel") ?? message.Channel;
        _cache.ThreadTimestamp = response.Value<string>("ts");
    }

    internal async Task PostFile(SlackMessage message, string content, string title)
    {
        var form = new Dictionary<string, string?>
        {
            ["channels"] = _cache.Channel ?? message.Channel,
            ["content"] = content,
            ["title"] = title,
            ["filename"] = title + ".txt",
            ["thread_ts"] = _cache.ThreadTimestamp
        };
        await PostForm("files.upload", form);
    }

    private async Task<Newtonsoft.Json.Linq.JObject> PostForm(string method, Dictionary<string, string?> form)
    {
        var fields = form.Where(x => x.Value != null).Select(x => new KeyValuePair<string, string>(x.Key, x.Value!));
        using var response = await _httpClient.PostAsync(method, new FormUrlEncodedContent(fields));
        response.EnsureSuccessStatusCode();
        var json = Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync());
        if (json.Value<bool?>("ok") != true)
        {
            var error = json.Value<string>("error");
            _logger.LogError("Slack {method} failed: {error}", method, error);
            throw new HttpRequestException($"Slack {method} failed: {error}");
        }
        return json;
    }
}

/// <summary>A message built from markdown sections and dividers.</summary>
public class SlackMessage
{
    private readonly SlackHttpClient _client;
    private readonly List<object> _blocks = new();

    internal SlackMessage(SlackHttpClient client, string channel)
    {
        _client = client;
        Channel = channel;
    }

    internal string Channel { get; }

    /// <summary>The blocks of the message, as Slack's Block Kit expects them.</summary>
    public object Layout => _blocks;

    public SlackMessage AddMarkdown(string text)
    {
        _blocks.Add(new { type = "section", text = new { type = "mrkdwn", text } });
        return this;
    }

    public SlackMessage AddDivider()
    {
        _blocks.Add(new { type = "divider" });
        return this;
    }

    public Task Send() => _client.Post(this);

    public Task SendAsFile(string content, string title) => _client.PostFile(this, content, title);
}
