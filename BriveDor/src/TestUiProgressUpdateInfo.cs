using System;

namespace BriveDor
{
    /// <summary>
    /// Carries one progress report from test loading, saving or unpacking to the UI. Only the
    /// fields relevant to CurrentTask are filled in; the others keep their defaults.
    /// </summary>
    public class TestUiProgressUpdateInfo
    {
        //
        // This enumeration is the types of updates that can occur to the progress of the tests.
        //
        public enum Task : int
        {
            InitializeProgress = 0,         // Hide any progress bars, Rx 'Tests ++'
            InitializeLoadTests = 1,        // Show the progress bar and gives it a max of _noOfTestsToProgress steps, Rx 'Loading 12 tests'
            InitializeLoadTestSpecs = 2,    // Show the progress bar and gives it a max of 14 (which is the number of Tx protocols available) to protocols checked
            StepProgressBar = 3,            // Step the progress bar by 1, Rx 'Running Current' as well as the current tests and log message
            FinishedLoadingOneTest = 4,     // Step the progress bar by 1, Rx 'Loaded x out of y Tests'
            FinishedLoadingTestSpecs = 5,   // Step the progress bar by 1, Rx 'Loaded x out of 14 TestSpecs'
            FinishedImportingTest = 6,      // Reset the progress bar to 0, Rx 'Import Tests Complete'
            ShowBalloonMessage = 7,         // Used to display a balloon with some type of information (import fail, import exceptions)

            InitializeSaveTests = 8,        // Show the progress bar with a max of 1, Rx 'Saving ??? Tests'
            FinishedSavingTests = 9,        // Finish the progress bar, Rx 'Done Saving ??? tests'

            InitializeLoadLogFile = 10,     // Show the progress bar with a max of ????, Rx 'Loading ???? of ???? lines'
            InitializeLoadTestRecipes = 11, // Show the progress bar with a max of 1, Rx 'Loading ???? Test Recipe'
            InitializeSaveTestRecipes = 12, // Show the progress bar with a max of 1, Rx 'Saving ???? Test Recipe'
            SaveTestParameters = 13,        // Set the progress bar with a max of 1, if Log exists, then text='Deleting Log', else text='Saving ???? Tests'
            UpdateProgressBar = 14,         // Set the progress bar with an integer value, Rx 'Loading ???? Test Recipe'
            InitializeSaveTestSpecs = 15,   // Set the progress bar with a max of 1, Rx 'Saving Limits'
            InitializeExportTestRecipe = 16, // Set the progress bar with a max of 1, Rx = Exporting Test Recipe
            InitializeUnpackTests = 17, //Show the progress bar and gives it a max of _noOfTestsToProgress steps, Rx 'Unpacking 100 tests'
            StepUnpackTests = 18, //Step the progress bar by 1, Rx 'Running Current Test' as well as the current tests
        }

        /// <summary>
        /// Selects which of the other fields are meaningful; a default-constructed instance reports
        /// InitializeProgress, since that member has the value 0.
        /// </summary>
        public Task CurrentTask;
        public string Message;
        /// <summary>
        /// Used by the Initialize tasks as the progress bar maximum; it stays 0 when the two-string
        /// constructor is not used.
        /// </summary>
        public int MaxProgressSteps;
        public string TestName;
        public ParametersValid AreParametersValid;
        /// <summary>
        /// Absolute bar position for UpdateProgressBar, as opposed to the one-step increments of
        /// the Step and Finished tasks.
        /// </summary>
        public int ProgressBarValue;       

        public TestUiProgressUpdateInfo()
        {
        }
        public TestUiProgressUpdateInfo(Task task)
        {
            CurrentTask = task;
        }

        /// <summary>
        /// For tasks that set the bar to an absolute value, such as UpdateProgressBar.
        /// </summary>
        public TestUiProgressUpdateInfo(Task task, String message, int progressBarValue)
        {
            CurrentTask = task;
            Message = message;
            ProgressBarValue = progressBarValue;
        }

        /// <summary>
        /// For tasks that start a progress run with a known number of steps, such as
        /// InitializeLoadTests or InitializeUnpackTests.
        /// </summary>
        public TestUiProgressUpdateInfo(Task task, String message, int maxProgressSteps, String testName)
        {
            CurrentTask = task;
            Message = message;
            MaxProgressSteps = maxProgressSteps;
            TestName = testName;
        }
    }
}
