/*
 * Resets the audio calibration config by copying the default resource file over the working one,
 * overwriting any existing copy. The step returns Passed once the copy returns; a copy failure
 * propagates as an exception instead.
 */
using System.IO;
using ZendaZa;

namespace BriveDor
{
    public class AudioTestInitAudioCalFileRf : RfTest
    {
        private string TAG
        {
             get { return this.GetType().FullName; }
        }
        
        #region RfTest methods
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string fileCachFilePath = Torlalio.File.ResourceNameToFilePath("RfFiles.nextest2010audiocal_Default", ".cfg");
            string fileDestinationFilePath = Torlalio.File.ResourceNameToFilePath("RfFiles.nextest2010audiocal", ".cfg");
            Torlalio.File.FileCopy(fileCachFilePath, fileDestinationFilePath, true);
            return StepResult.Passed;
        }
       #endregion
    }
}
