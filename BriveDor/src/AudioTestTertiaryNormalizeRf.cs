/*
 * Runs the inherited audio test in Correlate mode on the tertiary microphone, overriding both
 * hooks the base test exposes.
 */
using BriveDor;
using testapplication.CorrelationData;

namespace BriveDor {
    public class AudioTestTertiaryNormalizeRf : AudioTestRf {

        private string TAG {
            get { return this.GetType().FullName; }
        }
        
        protected override CorrelationMode SetMode() {
            return CorrelationMode.Correlate;
        }

        protected override PhoneMicrophoneTypes SetMicrophone() {
            return PhoneMicrophoneTypes.Tertiary;
        
        }
    }
}
