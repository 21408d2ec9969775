/*
 * Declares a disposable, named logger that is opened for a use case, a device and a directory. It
 * records step results with a step number and total, logs name-value data, and closes.
 */
using System;

namespace ZendaZa
{
    public interface IResultLogger : System.IDisposable
    {
        string Name { get; }
        bool IsOpen { get; }

        void Open(UseCase useCase, IDevice device, string logDirectory);
        void Close();

        void LogResult(StepInfo step, StepResult result, int stepNumber, int totalSteps);
        void LogData(string dataName, string dataValue);
    }
}
