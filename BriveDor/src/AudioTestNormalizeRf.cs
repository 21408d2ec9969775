/*
 * Runs the inherited primary-microphone audio test in Correlate mode, repeating until volume
 * normalization succeeds.
 */
using BriveDor;
using testapplication.CorrelationData;

namespace BriveDor {
    public class AudioTestNormalizeRf : AudioTestRf {
        private string TAG {
            get { return this.GetType().FullName; }
        }
        protected override CorrelationMode SetMode() {
            return CorrelationMode.Correlate;
        }
    }
}
