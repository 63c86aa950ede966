namespace Posh.App.Core;

/// <summary>
/// The line a failure notice ends with: what failed and what the user can do about it.
/// </summary>
public static class GenericMessage
{
    public static string Create(string subject) =>
        $"Something went wrong ({subject}). Try again; if it keeps happening, send this message to Slack.";
}
