/*
 * Debounces a collection's change events: the action runs once no CollectionChanged event has
 * arrived for 10 ms. Each change restarts a one-shot timer. The action runs on the timer's
 * thread-pool callback and only after at least one change. With autoDispose it unsubscribes after
 * the first run; otherwise the returned IDisposable ends it.
 */
using System.Collections.Specialized;

namespace Posh;

public static class WaitForEventsToStopExtension {
  public static IDisposable? WaitForEventsToStop<T>(this BulkObservableCollection<T> collection, Action action, bool autoDispose) => new ExecuteAfterLoad<T>(collection, action, autoDispose);

  class ExecuteAfterLoad<T> : IDisposable {
    readonly Timer _timer;
    readonly bool _autoDispose;
    BulkObservableCollection<T>? _collection;
    Action? _action;

    public ExecuteAfterLoad(BulkObservableCollection<T>? collection, Action? action, bool autoDispose) {
      _collection = collection;
      _action = action;
      _autoDispose = autoDispose;

      _collection!.CollectionChanged += OnCollectionChanged;
      _timer = new Timer(OnTimerRaised, null, Timeout.Infinite, Timeout.Infinite);
    }

    /// <summary>
    /// Events at 0, 5 and 8 ms fire the timer once, at about 18 ms.
    /// </summary>
    void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => _timer.Change(10, Timeout.Infinite);

    void OnTimerRaised(object? o) {
      // Stops the timer so an already-scheduled callback cannot run the action again before
      // Dispose.
      _timer.Change(Timeout.Infinite, Timeout.Infinite);
      _action!();
      if (_autoDispose)
        Dispose();
    }

    public void Dispose() {
      _action = null;
      _timer.Dispose();
      _collection!.CollectionChanged -= OnCollectionChanged;
      _collection = null;
    }
  }
}
