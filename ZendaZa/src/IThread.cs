using System;
using System.Threading;

namespace ZendaZa
{
    /// <summary>
    /// A parameterless delegate that returns a value; the Wait and AddDelay calls below take it as
    /// their polling check.
    /// </summary>
    public delegate ReturnType Checker<out ReturnType>();

    /// <summary>
    /// Declares ways to run work on threads. A task can be fired and forgotten, run with a callback
    /// for its return value, run and waited on for its result, or started as a returned Thread,
    /// each with an optional STA flag. Wait calls sleep for a time or poll a Checker.
    /// </summary>
    public interface IThread
    {
        void Run(ThreadStart task);
        void Run(ThreadStart task, bool setSta);
        void Run<ReturnValue>(Func<ReturnValue> task, Action<ReturnValue> callback);
        void Run<ReturnValue>(Func<ReturnValue> task, Action<ReturnValue> callback, bool setSta);
        ReturnValue RunAndWait<ReturnValue>(Func<ReturnValue> task);
        ReturnValue RunAndWait<ReturnValue>(Func<ReturnValue> task, bool setSta);
        Thread RunThread(ThreadStart task);
        Thread RunThread(ThreadStart task, bool setSta);
        void Wait(TimeSpan waitTime);
        bool Wait(TimeSpan waitTime, Checker<bool> returnIfTrue);
        /// <summary>
        /// This overload takes the value that the checker's result is compared with and returns a
        /// value of the same type.
        /// </summary>
        ReturnType Wait<ReturnType>(TimeSpan waitTime, Checker<ReturnType> checker, ReturnType valueToWaitFor);
        /// <summary>
        /// Takes a checker, a target value and a delay, and returns another Checker of the same
        /// return type.
        /// </summary>
        Checker<ReturnType> AddDelay<ReturnType>(Checker<ReturnType> checker, ReturnType valueToWaitFor, TimeSpan delay);
    }
}
