// Stand-in for the maker's framework (GALREVAN.Framework.Hangfire): keeps one job of the same type,
// method and arguments in the queue at a time.
using Hangfire.Client;
using Hangfire.Common;
using Hangfire.States;
using Hangfire.Storage;
using Newtonsoft.Json;

namespace GALREVAN.Framework.Hangfire
{
    /// <summary>
    /// Creating a job is cancelled while a job with the same type, method and arguments is still
    /// enqueued or processing; the mark goes when that job succeeds, fails or is deleted.
    /// </summary>
    public class DisableMultipleQueuedItemsFilter : JobFilterAttribute, IClientFilter, IApplyStateFilter
    {
        private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(10);

        public void OnCreating(CreatingContext filterContext)
        {
            var fingerprint = Fingerprint(filterContext.Job);
            using (filterContext.Connection.AcquireDistributedLock(fingerprint, LockTimeout))
            {
                if (filterContext.Connection.GetAllEntriesFromHash(fingerprint) != null)
                {
                    filterContext.Canceled = true;
                    return;
                }
                filterContext.Connection.SetRangeInHash(fingerprint, new Dictionary<string, string> { ["Created"] = DateTime.UtcNow.ToString("o") });
            }
        }

        public void OnCreated(CreatedContext filterContext)
        {
        }

        public void OnStateApplied(ApplyStateContext context, IWriteOnlyTransaction transaction)
        {
            if (context.NewState is SucceededState || context.NewState is FailedState || context.NewState is DeletedState)
            {
                transaction.RemoveHash(Fingerprint(context.BackgroundJob.Job));
            }
        }

        public void OnStateUnapplied(ApplyStateContext context, IWriteOnlyTransaction transaction)
        {
        }

        private static string Fingerprint(Job job)
        {
            return $"fingerprint:{job.Type.FullName}.{job.Method.Name}:{JsonConvert.SerializeObject(job.Args)}";
        }
    }
}
