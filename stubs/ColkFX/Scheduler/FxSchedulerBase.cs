// Stand-in for the outside UI kit's task scheduler (ColkFx.Scheduler): runs tasks on its own fixed set of threads.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ColkFx.Scheduler
{
    public class FxSchedulerBase : TaskScheduler
    {
        private readonly BlockingCollection<Task> _tasks = new BlockingCollection<Task>();
        private readonly int _threads;

        public FxSchedulerBase(int threads, ThreadPriority priority)
        {
            _threads = threads;
            for (int i = 0; i < threads; i++)
            {
                var thread = new Thread(() =>
                {
                    foreach (var task in _tasks.GetConsumingEnumerable())
                        TryExecuteTask(task);
                });
                thread.IsBackground = true;
                thread.Priority = priority;
                thread.Start();
            }
        }

        public override int MaximumConcurrencyLevel => _threads;

        protected override void QueueTask(Task task) => _tasks.Add(task);

        // Tasks run only on the scheduler's own threads, in queue order.
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => false;

        protected override IEnumerable<Task> GetScheduledTasks() => _tasks.ToArray();
    }
}
