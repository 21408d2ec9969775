/*
 * Configures the test set as a GPS signal source. It sets the signal type and waveform, then gets
 * a band correction for the model through the overridable GetCalFactor and applies it to LBAND. It
 * then tunes to 1575.52, sets -115 output power while the output is off, and switches the output
 * on. Failures abort the step, and two known messages from GetCalFactor also show an operator
 * dialog. The base GetCalFactor reads the model's stored GPS factor, while
 * SignalGeneratorSetupForGpsCalRf substitutes a model-file default.
 */
using System;
using System.Linq;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using Calc;

namespace BriveDor
{
    public class SignalGeneratorSetupForGpsRf : RfTest
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected ZendaZa.ICitUser user;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult ret = StepResult.Passed;
            try
            {
                ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetSignalType("GPS");
                ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetWaveform("CW");
                double freq = 0;
                double factor = 0;
                // If GetCalFactor throws, no band or frequency is set, and the catch below reports
                // the failure.
                GetCalFactor(device.Model, ref freq, ref factor, device);

                ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetBandDbl("LBAND", freq, factor);
                ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetFrequency(Convert.ToDouble("1575.52"));
                ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetRfOutputOff();
                ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetAmplitudeOutputPower(-115);
                ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetRFOutputOn();
                ret = StepResult.Passed;
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, " Exception found during SignalGeneratorSetupForGpsRf " + ex.Message);
                ret = StepResult.Aborted;

                //popup messages for next step to user
                if (ex.Message.Contains("CAL_FACTOR_DOES_NOT_EXIST"))
                {
                    // The dialog is shown through the ICitUser stored in the cache under
                    // "citUser".
                    user = cache.Read("citUser", (ICitUser)null);
                    String msg = "MODEL has not been calibrated";
                    msg += "\n1.Select Cal 'Radiated' use case.";
                    msg += "\n2.Run with golden sample";
                    msg += "\n3.Once the calibration has passed then you can run 'GPS-Wifi' use case for this model";
                    msg += "\n";
                    msg += "\nError: " + ex.Message;
                    user.Ok(msg, "Model Has not been calibrated");
                }

                if (ex.Message.Contains("MODEL_FILE_DOES_NOT_CONTAIN_RF_DATA"))
                {
                    Log.Debug(TAG, " Exception found during SignalGeneratorSetupForGpsCalRf->GetCalFactor " + ex.Message);
                    ret = StepResult.Aborted;

                    //popup messages for next step 
                    user = cache.Read("citUser", (ICitUser)null);
                    String msg = "Model file does not contain RF default data";
                    msg += "1.Generate Error Log report.";
                    msg += "\n2.Submit error report to BelreLio JIRA eDART.";
                    msg += "\n";
                    user.Ok(msg, "Model File does not contain default RF data");
                }
            }
            return ret;
        }

        protected virtual void GetCalFactor(string Product, ref double freq, ref double factor, IDevice device)
        {
            try
            {
                rfCalTable.GetGPSCalFactor(Product, ref freq, ref factor);
            }
            catch
            {
                Log.Debug("GetCalFactor", "Cal factory does not exist");
                throw new Exception("GetCalFactor, CAL_FACTOR_DOES_NOT_EXIST");
            }
        }
    }
}
