/*
 * Prompts for a work order until the entry starts with WO, then stores it in the cache as
 * scannedWorkOrder and adds it to the step data. An empty entry cancels the step with an
 * exception.
 */
using System;
using System.Collections.Generic;
using ZendaZa;

namespace RendaVio
{
    public class ScanWorkOrderManual : ManualTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string message = Moto.Locale.Xlate("Please scan or type the work order for this device");
            string caption = "Enter Work Order for Device " + device.DeviceIndex.ToString();
            string workOrder = string.Empty;

            while (true)
            {
                workOrder = Moto.User.Input(message, caption);
                // Whitespace-only input counts as a cancel. The check uses the trimmed text, but
                // the value that is stored is the raw input.
                if (workOrder.Trim() == string.Empty)
                {
                    throw new OperationCanceledException("User canceled process");
                }

                Boolean isValidWorkOrder = true;
                // Check if entered string is valid work order or not
                if (!workOrder.StartsWith("WO"))
                {
                    isValidWorkOrder = false;
                }

                if (isValidWorkOrder)
                {
                    break;
                }
                else
                {
                    String iconMessage = Moto.Locale.Xlate("Entered work order is invalid. ");
                    // The invalid-entry notice is added to the front of the message only once; the
                    // StartsWith check stops it from repeating after each further bad entry.
                    if (!message.StartsWith(iconMessage))
                    {
                        message = iconMessage + message;
                    }
                }
            }

            cache.Store("scannedWorkOrder", workOrder);
            this.data.Add(new KeyValuePair<string, string>("ScannedWorkOrder", workOrder));

            return StepResult.Passed;

        }

    }
}
