// Stand-in for the outside UI kit's scheduler factory (ColkFx.Scheduler).
using System.Threading;
using System.Threading.Tasks;

namespace ColkFx.Scheduler
{
    public static class TaskService
    {
        public static TaskScheduler CreateNewScheduler(int threads, ThreadPriority priority)
        {
            return new FxSchedulerBase(threads, priority);
        }
    }
}
