/*
 * Adapts RfTest to IRecipeCreator: steps are created one at a time by test name through
 * RfTest.CreateTest, and the supported step names come from RfTest.FindAllTestNames on each read.
 */
using ZendaZa;
using System;
using System.Collections.Generic;

namespace BriveDor
{
    public class RfRecipeCreator : IRecipeCreator
    {

        /////////////////////////////////////////////
        /// IRecipeCreator implementation
        /////////////////////////////////////////////

        private string TAG { get { return GetType().FullName; } }

        public string Name { get { return GetType().Name; } }

        public List<string> CreateRecipe(IDeviceManager deviceManager, UseCase useCase, int devicePortNumber, StepResultCallback callback, DataCallback dataCallback, ICache options)
        {
            // Whole recipes cannot be built here, so callers build them step by step through
            // CreateStep.
            throw new NotSupportedException();
        }

        public IRecipeStep CreateStep(string testName, ICache options)
        {
            return RfTest.CreateTest(testName);
        }

        public List<string> SupportedSteps { get { return RfTest.FindAllTestNames(); } }

        /// <summary>
        /// Returns a new empty list on every read.
        /// </summary>
        public List<UseCase> SupportedUseCases { get { return new List<UseCase>(); } } //This RFCreator supports no use cases
    }
}
