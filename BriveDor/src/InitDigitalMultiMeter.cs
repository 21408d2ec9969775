/*
 * Picks the multimeter implementation named by the cached "DMMType" setting, stores it in the
 * cache under "dmm", then applies the cached address and control interface and presets it; later
 * measurement steps read that same "dmm" entry, so this step has to run before them.
 */
using System;
using ZendaZa;
using Moto;

namespace BriveDor
{
	/// <summary>
	/// Initialize HP/Agilent DMM
	/// </summary>
	public class InitDigitalMultiMeter : RfTest
	{

		/// <summary>
		/// Get log tag.
		/// </summary>
		private string TAG
		{
			get
			{
				return this.GetType().FullName;
			}
		}

        /// <summary>
        /// Whether external equipment is perfomed test.
        /// </summary>
        /// <param name="device">IDevice instance</param>
        /// <param name="cache">ICache instance</param>
        /// <returns>Test result</returns>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult res = StepResult.Failed;

            try
            {
                //get parameters
                DMMModel dmmModal = (DMMModel)Enum.Parse(typeof(DMMModel), cache.Read<String>("DMMType", ""));
                TestSetControlInterfaceType dmmControlInterface = (TestSetControlInterfaceType)Enum.Parse(typeof(TestSetControlInterfaceType), cache.Read<String>("DMMControlInterface", ""));
                String dmmAddress = cache.Read<String>("DMMAddress", string.Empty);

                //new an dmm object base on the model
                if (dmmModal == DMMModel.KeySight34972A_34901A)
                {
                    // Only one model is recognised; any other parsed value reaches the throw below
                    // and the step fails.
                    cache.Store<ZendaZa.IDMM_34972A_34901A>("dmm", Torlalio.DMM_34972A_34901A);
                }
                else
                {
                    throw new Exception("DMM model:" + dmmModal.ToString() + "is not identified.");
                }


                IDMM dmm = cache.Read<IDMM>("dmm");
                dmm.Address = dmmAddress;
                dmm.ControlInterfaceType = dmmControlInterface;
                // Preset is sent after the address and interface are set, so it goes to the
                // configured instrument.
                dmm.Preset();


                res = StepResult.Passed;
            }
            catch (Exception ex)
            {
                // Errors are only logged at debug level; the caller sees nothing but the Failed
                // result.
                Log.Debug(TAG, "Exception found while executing " + TAG + ":"
                             + Environment.NewLine + ex.Message
                             + Environment.NewLine + ex.StackTrace);

                res = StepResult.Failed;
            }

            return res;
        }

	}

}
