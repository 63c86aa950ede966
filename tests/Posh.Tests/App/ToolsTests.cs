/*
 * Tests the live log sink under the level switch that LoggingService owns, and that
 * Notification.Show publishes an INotification on the default strong-reference messenger.
 */
using CommunityToolkit.Mvvm.Messaging;
using Posh.Services;
using Serilog;
using Serilog.Events;

namespace Posh.Tests.App;

public class ToolsTests
{
    [Fact]
    public void The_live_log_shows_the_lines_the_chosen_level_lets_through_and_keeps_the_last_thousand()
    {
        var levels = new LoggingService();
        var sink = new LiveLogSink();
        var written = new List<string>();
        sink.LineWritten += written.Add;
        // The logger's minimum level follows the service's switch, so changing LogLevel later
        // filters events on their way to the sink.
        using var logger = new LoggerConfiguration().MinimumLevel.ControlledBy(levels.LoggingLevelSwitch).WriteTo.Sink(sink).CreateLogger();

        logger.ForContext("SourceContext", "VinLoaderService").Debug("Loaded {Count} VINs", 3);
        levels.LogLevel = LogEventLevel.Warning;
        // Information is below Warning and is dropped, so only the Debug line and Slow are kept.
        logger.Information("Not shown");
        logger.Warning("Slow");

        Assert.Equal(2, sink.Lines.Length);
        Assert.EndsWith("[DBG] VinLoaderService Loaded 3 VINs", sink.Lines[0]);
        // With no SourceContext, the slot between the level tag and the message stays empty, which
        // gives two spaces.
        Assert.EndsWith("[WRN]  Slow", sink.Lines[1]);
        Assert.Equal(sink.Lines, written);

        for (var i = 0; i < 1000; i++)
            logger.Warning("Line {Number}", i);

        Assert.Equal(1000, sink.Lines.Length);
        Assert.EndsWith("Line 0", sink.Lines[0]);
    }

    [Fact]
    public void A_notification_shown_without_an_icon_reaches_the_dialog_with_the_information_icon()
    {
        var recipient = new object();
        var shown = new List<INotification>();
        StrongReferenceMessenger.Default.Register<INotification>(recipient, (_, n) => shown.Add(n));
        try
        {
            Notification.Show("Cache Cleared", "The cache has been cleared.");
        }
        finally
        {
            // Unregistering in finally stops this handler from catching messages that later tests
            // send on the shared default messenger.
            StrongReferenceMessenger.Default.UnregisterAll(recipient);
        }

        var notification = Assert.Single(shown, x => x.Title == "Cache Cleared");
        Assert.Equal(("The cache has been cleared.", NotificationIcons.Information), (notification.Header, notification.Icon));
    }
}
