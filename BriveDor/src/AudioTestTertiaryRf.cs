/*
 * Runs the inherited audio test in its default Legacy mode, but on the tertiary microphone.
 */
using BriveDor;
using testapplication.CorrelationData;

namespace BriveDor {
    public class AudioTestTertiaryRf : AudioTestRf {
        private string TAG {
            get { return this.GetType().FullName; }
        }

        protected override PhoneMicrophoneTypes SetMicrophone() {
            return PhoneMicrophoneTypes.Tertiary;
        }
    }
}
