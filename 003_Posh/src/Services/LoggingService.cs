/*
 * Holds a Serilog level switch that is created at Information and lowered to Debug by the
 * constructor. LogLevel reads and changes the switch, so loggers bound to it change level at
 * runtime.
 */
using Serilog.Core;
using Serilog.Events;

namespace Posh.Services;

public class LoggingService
{
    private readonly LoggingLevelSwitch _logSwitch = new(LogEventLevel.Information);

    public LoggingService() => _logSwitch.MinimumLevel = LogEventLevel.Debug;

    public LoggingLevelSwitch LoggingLevelSwitch => _logSwitch;

    public LogEventLevel LogLevel
    {
        get => _logSwitch.MinimumLevel;
        set => _logSwitch.MinimumLevel = value;
    }
}
