/*
 * Reuses the touchscreen calibration test with manufacturer LGD and a different expected panel
 * code, so calibration runs only on panels that report that code.
 */
using ZendaZa;

namespace RendaVio
{
    public class TouchScreenCalibrationNewTcmd : TouchScreenCalibrationTcmd
    {
        string TAG { get { return GetType().FullName; } }

        protected override string manufacturer
        {
            get { return "LGD"; }
        }

        protected override string panelCode
        {
            get { return "6C6764"; }
        }
    }
}
