/*
 * Limits how many queued tasks run at once while keeping the order they start in. QueueTask
 * appends to a shared linked list and starts a thread-pool worker only while fewer than the limit
 * are running. Each worker keeps taking tasks from the head until the list is empty, then lowers
 * the count and exits. Every read or change of the list and the running count happens under a lock
 * on the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Core
{
    /// <summary>
    /// Runs queued tasks on the thread pool, at most maxDegreeOfParallelism of them at a time, in
    /// the order they were queued.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        readonly LinkedList<Task> queue = new LinkedList<Task>();
        readonly int maxDegreeOfParallelism;
        /// <summary>
        /// Workers started and not yet exited. It always stays between 0 and maxDegreeOfParallelism
        /// and changes only under the lock.
        /// </summary>
        int running = 0;

        /// <summary>
        /// True only on a thread while it runs this scheduler's worker loop, and inlining is
        /// allowed only there.
        /// </summary>
        [ThreadStatic]
        static bool currentThreadIsWorker;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1) throw new ArgumentOutOfRangeException(nameof(maxDegreeOfParallelism));
            this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        public sealed override int MaximumConcurrencyLevel
        {
            get { return maxDegreeOfParallelism; }
        }

        protected sealed override void QueueTask(Task task)
        {
            lock (queue)
            {
                queue.AddLast(task);
                // Example: with a limit of 2 and two workers busy, a third task just waits in the
                // list until a worker comes back for it.
                if (running < maxDegreeOfParallelism)
                {
                    running++;
                    StartWorker();
                }
            }
        }

        void StartWorker()
        {
            ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                currentThreadIsWorker = true;
                try
                {
                    while (true)
                    {
                        Task next;
                        lock (queue)
                        {
                            if (queue.Count == 0)
                            {
                                // The count drops under the same lock that QueueTask checks, so a
                                // task added after this point starts a new worker rather than
                                // being left in the list.
                                running--;
                                break;
                            }
                            next = queue.First.Value;
                            queue.RemoveFirst();
                        }
                        // Runs outside the lock, so other threads can queue tasks while this one
                        // executes.
                        TryExecuteTask(next);
                    }
                }
                finally
                {
                    currentThreadIsWorker = false;
                }
            }, null);
        }

        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            if (!currentThreadIsWorker) return false;
            // A task that was already queued is inlined only if it can still be taken out of the
            // list, so a worker does not also pick it up.
            if (taskWasPreviouslyQueued && !TryDequeue(task)) return false;
            return TryExecuteTask(task);
        }

        protected sealed override bool TryDequeue(Task task)
        {
            lock (queue) return queue.Remove(task);
        }

        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            lock (queue) return queue.ToArray();
        }
    }
}
