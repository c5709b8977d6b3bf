/*
 * Wraps a task so that bindings can read Result, which stays default until the task succeeds.
 * PropertyChanged for Result is raised once the task finishes.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace obbeRa.Components
{
    /// <summary>
    /// Exposes the result of a task for binding; Result changes when the task completes.
    /// </summary>
    public class NotifyTaskCompletion<TResult> : INotifyPropertyChanged
    {
        public NotifyTaskCompletion(Task<TResult> task)
        {
            Task = task;
            // An already completed task needs no watcher, since Result is correct from the start.
            if (!task.IsCompleted)
                _ = WatchTaskAsync(task);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Task<TResult> Task { get; }

        public TResult Result => Task.Status == TaskStatus.RanToCompletion ? Task.Result : default(TResult);

        private async Task WatchTaskAsync(Task task)
        {
            try
            {
                // Faults and cancellation are swallowed so that the notice still fires; Result
                // then stays default.
                await task;
            }
            catch
            {
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Result)));
        }
    }
}
