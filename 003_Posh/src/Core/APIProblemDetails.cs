/*
 * Holds one problem reply from the web service, filled by APIProblemDetailsConverter, as a
 * notification. It carries a title, a status, an icon, optional extra info, field errors keyed by
 * name, and a list of messages that callers can extend in a chain.
 */
using Newtonsoft.Json;

using Precision.Common;

namespace Posh.Core;

[JsonConverter(typeof(APIProblemDetailsConverter))]
public class APIProblemDetails : INotification
{
	[JsonProperty("detail")]
	public string? Header { get; set; }

	public string? Title { get; set; }

	public string? Type { get; set; }

	public int? Status { get; set; }

	public string? MoreInfo { set; get; }

	public bool HasMoreInfo => MoreInfo.IsNotNullOrEmpty();

	public string? Icon { get; set; }

	[JsonProperty("errors")]
	public Dictionary<string, List<string>> Content { get; set; } = new();

	public List<string> Messages { get; } = new();

	public APIProblemDetails AddMessage(string? message)
	{
		// A null message is skipped, so a missing detail adds nothing to the list.
		if (message != null) Messages.Add(message);
		return this;
	}

	/// <summary>
	/// Ends the messages with what to do when the problem stays.
	/// </summary>
	public APIProblemDetails AddGenericMessage() => AddMessage("the same problem again, send this message to Slack.");
}
