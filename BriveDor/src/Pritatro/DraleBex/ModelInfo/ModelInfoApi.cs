using System.Linq;
using ZendaZa;

namespace Pritatro.DraleBex.ModelInfo
{
    /// <summary>
    /// The model file's entries of the model under test (a device's ModelDetails), read by column
    /// name, e.g. FLEX_FILE.
    /// </summary>
    public static class ModelInfoApi
    {
        private static string model;

        /// <summary>
        /// Selects the model whose entries GetModelInfo reads; until then, those of the first phone
        /// attached.
        /// </summary>
        public static void SetModelInfo(string modelName)
        {
            model = modelName;
        }

        /// <summary>
        /// The model's value in the column; null, with the reason in error, when no phone of the
        /// model is attached or its model file has no such column.
        /// </summary>
        public static string GetModelInfo(string column, out string error)
        {
            error = string.Empty;
            IDevice device = ZendaZa.Moto.DeviceManager.Devices.Values.FirstOrDefault(d => model == null || d.Model == model);
            if (device == null)
            {
                error = string.Format("No phone of model '{0}' is attached", model);
                return null;
            }
            string value;
            if (!device.ModelDetails.TryGetValue(column, out value))
            {
                error = string.Format("Model '{0}' has no '{1}' entry", device.Model, column);
                return null;
            }
            return value;
        }
    }
}
