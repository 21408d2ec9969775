using System;

namespace ZendaZa
{
    /// <summary>
    /// A finished step (or sub-measurement) as handed to the result callbacks and loggers.
    /// </summary>
    public class StepInfo
    {
        public string StepName { get; private set; }
        public string RecipeName { get; private set; }
        public double HighLimit { get; private set; }
        public double LowLimit { get; private set; }
        public double TestValue { get; private set; }
        public string TextValue { get; private set; }
        public UseCaseData UseCaseData { get; set; }
        public DateTime Timestamp { get; private set; }

        public StepInfo(string stepName, string recipeName)
            : this(stepName, recipeName, 0.0, 0.0, 0.0, UseCaseData.Empty) { }

        public StepInfo(string stepName, string recipeName, UseCaseData useCaseData)
            : this(stepName, recipeName, 0.0, 0.0, 0.0, useCaseData) { }

        public StepInfo(string stepName, string recipeName, double highLimit, double lowLimit, double testValue, UseCaseData useCaseData)
        {
            StepName = stepName;
            RecipeName = recipeName;
            HighLimit = highLimit;
            LowLimit = lowLimit;
            TestValue = testValue;
            TextValue = string.Empty;
            UseCaseData = useCaseData;
            Timestamp = DateTime.Now;
        }

        /// <summary>
        /// The sub-result form of the steps (name, four descriptive texts, the name again, limits,
        /// value and text); the descriptive texts are not kept.
        /// </summary>
        public StepInfo(string stepName, string recipeName, string description, string displayName, string units, string category, string errorCode,
            double highLimit, double lowLimit, double testValue, string textValue, UseCaseData useCaseData)
            : this(stepName, recipeName, highLimit, lowLimit, testValue, useCaseData)
        {
            TextValue = textValue;
        }
    }
}
