/*
 * Declares a disposable, named step that runs on a device with a cache. It exposes its result and
 * timestamp, its high, low and test values, its collected data and sub-results, and cleanup tasks
 * that take an ICache.
 */
using System;
using System.Collections.Generic;

namespace ZendaZa
{
    public interface IRecipeStep: IDisposable
    {
        string Name { get; }
        StepResult Run(IDevice device, ICache cache);

        List<KeyValuePair<string, string>> Data { get; }
        List<KeyValuePair<StepInfo, StepResult>> SubResults { get; }
        /// <summary>
        /// Cleanup tasks are keyed by string and each one takes an ICache argument.
        /// </summary>
        SortedList<string, Action<ICache>> CleanupTasks { get; }

        StepResult Result { get; }
        DateTime Timestamp { get;  }

        double HighLimit { get; }
        double LowLimit { get; }
        double TestValue { get; }
    }
}
