using System;
using System.Threading;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Background work and polled waits. Threads are background threads, so they do not keep the
    /// program alive after the window closes.
    /// </summary>
    public class ThreadService : IThread
    {
        static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(100);

        public void Run(ThreadStart task) { RunThread(task, false); }

        public void Run(ThreadStart task, bool setSta) { RunThread(task, setSta); }

        public void Run<ReturnValue>(Func<ReturnValue> task, Action<ReturnValue> callback) { Run(task, callback, false); }

        public void Run<ReturnValue>(Func<ReturnValue> task, Action<ReturnValue> callback, bool setSta)
        {
            RunThread(() => callback(task()), setSta);
        }

        public ReturnValue RunAndWait<ReturnValue>(Func<ReturnValue> task) { return RunAndWait(task, false); }

        /// <summary>
        /// An exception of the task is thrown again to the caller.
        /// </summary>
        public ReturnValue RunAndWait<ReturnValue>(Func<ReturnValue> task, bool setSta)
        {
            ReturnValue result = default(ReturnValue);
            Exception error = null;
            var thread = RunThread(() =>
            {
                try { result = task(); }
                catch (Exception e) { error = e; }
            }, setSta);
            thread.Join();
            if (error != null)
                throw new System.Reflection.TargetInvocationException(error);
            return result;
        }

        public Thread RunThread(ThreadStart task) { return RunThread(task, false); }

        public Thread RunThread(ThreadStart task, bool setSta)
        {
            var thread = new Thread(task);
            thread.IsBackground = true;
            if (setSta)
                thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        public void Wait(TimeSpan waitTime) { Thread.Sleep(waitTime); }

        public bool Wait(TimeSpan waitTime, Checker<bool> returnIfTrue) { return Wait(waitTime, returnIfTrue, true); }

        public ReturnType Wait<ReturnType>(TimeSpan waitTime, Checker<ReturnType> checker, ReturnType valueToWaitFor)
        {
            DateTime end = DateTime.Now + waitTime;
            ReturnType value = checker();
            while (!Equals(value, valueToWaitFor) && DateTime.Now < end)
            {
                Thread.Sleep(PollInterval);
                value = checker();
            }
            return value;
        }

        /// <summary>
        /// The returned checker answers valueToWaitFor only once checker has answered it for the
        /// whole delay; before that it answers checker's last other value (or default).
        /// </summary>
        public Checker<ReturnType> AddDelay<ReturnType>(Checker<ReturnType> checker, ReturnType valueToWaitFor, TimeSpan delay)
        {
            DateTime? since = null;
            ReturnType other = default(ReturnType);
            return () =>
            {
                ReturnType value = checker();
                if (!Equals(value, valueToWaitFor))
                {
                    since = null;
                    other = value;
                    return value;
                }
                if (since == null)
                    since = DateTime.Now;
                return DateTime.Now - since.Value >= delay ? value : other;
            };
        }
    }
}
