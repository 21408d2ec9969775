/*
 * Declares a named recipe builder. It lists the use cases and steps it supports, creates single
 * steps by test name, and creates whole recipes as string lists for a port, with step and data
 * callbacks and an options cache.
 */
using System.Collections.Generic;

namespace ZendaZa
{

    public interface IRecipeCreator
    {
        string Name { get; }

        List<string> CreateRecipe(IDeviceManager deviceManager, UseCase useCase, int portNumber, StepResultCallback callback, DataCallback dataCallback, ICache options);
        IRecipeStep CreateStep(string testName, ICache options);

        List<UseCase> SupportedUseCases { get; }
        List<string> SupportedSteps { get; }

    }
}
