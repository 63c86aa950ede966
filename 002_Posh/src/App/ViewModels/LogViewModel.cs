/*
 * Binds the logging level and a busy timer: CurrentLogLevel reads and writes the LoggingService's
 * level, and the change is raised only when the value differs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Posh.App.Core;
using Posh.Services;
using Serilog.Events;

namespace Posh.App.ViewModels
{
    public partial class LogViewModel : ObservableObject
    {
        private readonly LoggingService _loggingService;
        public DispatcherBusyTimer BusyTimer { get; set; }

        public LogViewModel(LoggingService loggingService)
        {
            _loggingService = loggingService;
        }

        public LogEventLevel CurrentLogLevel
        {
            get => _loggingService.LogLevel;
            set => SetProperty(_loggingService.LogLevel, value, _loggingService, (o,v) => o.LogLevel = v);
        }

        [RelayCommand]
        public void ToggleTimer()
        {
            // BusyTimer is not set in the constructor, so it must be assigned before this command
            // runs.
            BusyTimer.Enabled = !BusyTimer.Enabled;
        }
    }
}
