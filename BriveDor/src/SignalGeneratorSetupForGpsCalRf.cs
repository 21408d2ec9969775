/*
 * Signal generator setup for GPS calibration. It reuses the base GPS setup but replaces the
 * cal-table lookup with the model file's GPS_Cal_Initial_Level default (fallback "-30") at
 * 1575420000. This lets the generator be configured before any cal factor is stored.
 */
using System;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using Calc;

namespace BriveDor
{
    public class SignalGeneratorSetupForGpsCalRf : SignalGeneratorSetupForGpsRf
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected ZendaZa.ICitUser citUser;

        protected override void GetCalFactor(string Product, ref double freq, ref double factor, IDevice device)
        {
            try
            {
                factor = GetDefault(device, "GPS_Cal_Initial_Level", "-30");
                freq = 1575420000.0;            
            }
            catch (Exception)
            {
                Log.Debug("GetCalFactor", "MODEL_FILE_DOES_NOT_CONTAIN_RF_DATA");
                throw new Exception("GetCalFactor, MODEL_FILE_DOES_NOT_CONTAIN_RF_DATA");
            }
        }
    }
}
