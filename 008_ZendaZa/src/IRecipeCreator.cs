using System.Collections.Generic;

namespace ZendaZa
{
    /// <summary>
    /// Called per finished step with its position; stepNumber and totalSteps let callers show
    /// progress.
    /// </summary>
    public delegate void StepResultCallback(StepInfo step, StepResult result, int stepNumber, int totalSteps);
    public delegate void DataCallback(string dataName, string dataValue);

    public interface IRecipeCreator
    {
        string Name { get; }

        /// <summary>
        /// Builds the recipe for the given use case and port and returns a list of strings.
        /// </summary>
        List<string> CreateRecipe(IDeviceManager deviceManager, UseCase useCase, int portNumber, StepResultCallback callback, DataCallback dataCallback, ICache options);
        IRecipeStep CreateStep(string testName, ICache options);

        List<UseCase> SupportedUseCases { get; }
        /// <summary>
        /// Names listed here are the test names that CreateStep accepts.
        /// </summary>
        List<string> SupportedSteps { get; }

    }
}
