/*
 * Declares a named runner whose RunRecipe takes the same arguments as CreateRecipe and returns a
 * string list.
 */
using System.Collections.Generic;

namespace ZendaZa
{
    public interface IRecipeRunner
    {
        string Name { get; }

        List<string> RunRecipe(IDeviceManager deviceManager, UseCase useCase, int portNumber, StepResultCallback callback, DataCallback dataCallback, ICache options);
    }
}
