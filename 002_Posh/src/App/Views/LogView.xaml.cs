using System.Collections.ObjectModel;
using Posh.App.Core;
using Posh.App.ViewModels;
using Posh.Services;
using Serilog.Events;
using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The live log (LiveLogSink) and its level (LogViewModel). While shown, the lines come in as they
/// are written.
/// </summary>
public partial class LogView : RadPane
{
    private ObservableCollection<string> _lines;

    public LogView()
    {
        InitializeComponent();
        Levels.ItemsSource = Enum.GetValues<LogEventLevel>();
        ((LogViewModel)DataContext).BusyTimer = new DispatcherBusyTimer(Dispatcher);
        Loaded += (_, _) =>
        {
            Lines.ItemsSource = _lines = new ObservableCollection<string>(LiveLogSink.Instance.Lines);
            LiveLogSink.Instance.LineWritten += OnLineWritten;
        };
        Unloaded += (_, _) => LiveLogSink.Instance.LineWritten -= OnLineWritten;
    }

    private void OnLineWritten(string line) => Dispatcher.BeginInvoke(() =>
    {
        _lines.Add(line);
        Lines.ScrollIntoView(line);
    });
}
