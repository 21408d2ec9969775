using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RALNOZA.QSPRSchedulerWrapper
{
    /// <summary>
    /// Runs queued tasks one at a time in the order they were queued, on at most one thread-pool
    /// thread per scheduler instance.
    /// </summary>
    public class FifoTaskScheduler : TaskScheduler
    {
        //this attribute gives every thread its own copy of the field
        //so a thread can see if it is currently processing items
        [ThreadStatic]
        private static Boolean processingItems;

        //this keeps track on if a new threadpool item is queued.
        private Boolean tasksQueuedOrRunning = false;

        //this is the task list the scheduler uses
        private readonly LinkedList<Task> taskList = new LinkedList<Task>();

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            //lock the list because this method can be called from several threads
            var taken = false;
            try
            {
                // TryEnter does not wait, so a debugger snapshot taken while a worker holds the
                // lock gets NotSupportedException, which the TaskScheduler contract allows for
                // GetScheduledTasks.
                Monitor.TryEnter(taskList, ref taken);
                //if its already getting locked we have a problem because this mean this method is called from different threads
                if (taken)
                {
                    return taskList.ToArray();
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            finally
            {
                //make sure the lock is released before exiting the method
                if (taken)
                {
                    Monitor.Exit(taskList);
                }
            }
        }

        protected override void QueueTask(Task task)
        {
            //lock the list because this method can be called from several threads
            Boolean lockTaken = false;
            try
            {
                Monitor.Enter(taskList, ref lockTaken);
                //Add the task to the list of tasks
                taskList.AddLast(task);

                // The flag is read and set under the same lock the worker clears it under, so at
                // most one worker is ever queued; a second one would break the one-at-a-time,
                // in-order rule.
                if (!this.tasksQueuedOrRunning)
                {
                    //if no new thread from threadpool is scheduled then queue it
                    this.tasksQueuedOrRunning = true;
                    this.SendThreadPoolNewTask();
                }
                
            }
            finally
            {
                //make sure the lock is released before exiting the method
                if (lockTaken)
                {
                    Monitor.Exit(taskList);
                }
            }
        }

        /// <summary>
        /// Inlining is allowed only on this scheduler's own worker thread, so a task never runs
        /// alongside the one already running.
        /// </summary>
        protected override Boolean TryExecuteTaskInline(Task task, Boolean taskWasPreviouslyQueued)
        {
            //if were processing items then execute the task
            if (processingItems && TaskScheduler.Current == this)
            {
                if (taskWasPreviouslyQueued)
                {
                    // A queued task run inline is taken out of the list first so the worker loop
                    // does not run it a second time.
                    TryDequeue(task);
                }
                //execute te task
                return this.TryExecuteTask(task);
            }
            else
            {
                //else dont
                return false;
            }
        }

        public sealed override Int32 MaximumConcurrencyLevel
        {
            get
            {
                //this scheduler only executes one task at a time so return 1
                return 1;
            }
        }

        protected sealed override Boolean TryDequeue(Task task)
        {
            var taken = false;
            var result = false;

            try
            {
                Monitor.Enter(taskList, ref taken);
                //if the task removal succeeds then return true because the item has been removed
                result = taskList.Remove(task);
            }
            finally
            {
                if (taken)
                {
                    //make sure the lock is released before exiting the method
                    Monitor.Exit(taskList);
                }
            }
            return result;
        }

        private void SendThreadPoolNewTask()
        {
            // Runs on the thread pool without flowing the caller's execution context.
            ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                //set processing to true so the thread can see that above
                processingItems = true;
                try
                {
                    //process items until there are no more tasks in the list
                    while (true)
                    {
                        Boolean lockTaken = false;
                        var task = default(Task);
                        try
                        {
                            //take a lock and get the first item in the list
                            Monitor.Enter(taskList, ref lockTaken);
                            //if there are no more tasks then exit the method
                            if (taskList.Count == 0)
                            {
                                // Cleared while still holding the lock, so a QueueTask that adds a
                                // task right after this sees false and starts a new worker.
                                this.tasksQueuedOrRunning = false;
                                break;
                            }
                            //remove the task from the task list
                            task = taskList.First.Value;
                            taskList.RemoveFirst();

                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                //make sure the lock is released before exiting
                                Monitor.Exit(taskList);
                            }
                        }
                        //execute the task
                        TryExecuteTask(task);
                    }
                }
                finally
                {
                    //when no more tasks in list then stop processing and return to threadpool
                    processingItems = false;
                }
            }, null);
        }
    }
}
