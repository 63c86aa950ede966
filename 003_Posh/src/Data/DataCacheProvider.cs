using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Posh.Data
{


    public class DataCacheProvider
    {
        private CancellationTokenSource tokenSource;

        /// <summary>
        /// Keyed by caller name, so every caller with the same name shares one running task,
        /// whatever its arguments.
        /// </summary>
        private readonly ConcurrentDictionary<string, Task> _tasks = new ConcurrentDictionary<string, Task>();

        public DataCacheProvider()
        {
            tokenSource = new CancellationTokenSource();
        }

        public bool RemoveCachedTask(string originatingMethodName)
        {
            return _tasks.Remove(originatingMethodName, out _);
        }
        /// <summary>
        /// Using a ConcurrentDictionary<string, Task>> pair, if the caller has a "from" member name (usually the name of the calling method)
        /// that exist in the dictionary, the value Task is returned, otherwise a new Add is added to the dictionary of  
        /// the "from" as the key and the Task invoked by teh newTaskFactory as the value.
        /// 
        /// This effectively prevents duplicating the same identical requests for data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="newTaskFactory"></param>
        /// <param name="from"></param>
        /// <returns>
        /// A Task<T> from the dictionary if it exist, otherwise a new Task is created using the newTaskFactory.
        /// </returns>
        public async Task<T> GetDataAsync<T>(Func<CancellationToken, Task<T>> newTaskFactory, [CallerMemberName] string from = null, bool retry = true)
        {
            return await GetDataAsyncInternal(newTaskFactory, from, retry);


        }



        private async Task<T> GetDataAsyncInternal<T>(Func<CancellationToken, Task<T>> newTaskFactory, [CallerMemberName] string? from = null, bool retry = true)
        {
            // With CallerMemberName the key is filled automatically; only an explicit null reaches
            // this check.
            if (from == null) throw new NullReferenceException(nameof(from));
            var cancellationToken = tokenSource.Token;
            // The factory receives the current token, so ClearCache can cancel every shared task.
            var taskObject =
                _tasks.GetOrAdd(from, _ => newTaskFactory(cancellationToken));

            // cast dynamic task to typed task, or catch if null
            if (taskObject is not Task<T> task)
            {
                // Two callers sharing a key but expecting different result types end up here.
                throw new InvalidOperationException(
                    $"Unexpected task type: {taskObject.GetType().Name}. Expected: {typeof(Task<T>).Name}");
            }

            try
            {
                return await task;
            }
            catch (OperationCanceledException) when (retry)
            {
                // Automatically retry once on the cancellation of the initiating task.
                _tasks.TryRemove(from, out _);
                // The retry passes retry=false, so a second cancellation is thrown to the caller.
                return await GetDataAsync(newTaskFactory, from, false);

            }
            catch
            {
                // Faulted tasks are removed so the next call starts a new request instead of
                // getting the cached failure.
                _tasks.TryRemove(from, out _);
                throw;
            }
        }

        public void ClearCache()
        {
            lock (_tasks)
            {
                // Cancels running tasks before swapping tokens, so new tasks never get the
                // cancelled token.
                tokenSource.Cancel();
                tokenSource = new CancellationTokenSource();
                _tasks.Clear();
            }
        }
    }
}
