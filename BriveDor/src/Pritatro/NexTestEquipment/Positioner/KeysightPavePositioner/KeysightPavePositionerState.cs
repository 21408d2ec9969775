/*
 * Holds a positioner's roll, X and Y limits together with its current position. The constructor
 * zeroes the limits and calls Clear, which resets only the current position.
 */
namespace Pritatro.NexTestEquipment.Positioner.KeysightPavePositioner
{
    class KeysightPavePositionerState
    {
        public double MinRoll { get; set; }
        public double MaxRoll { get; set; }
        public double MinX { get; set; }
        public double MaxX { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }
        public double CurrX { get; set; }
        public double CurrY { get; set; }
        public double CurrRoll { get; set; }

        public KeysightPavePositionerState()
        {
            MinRoll = 0.0;
            MaxRoll = 0.0;
            MinX = 0.0;
            MaxX = 0.0;
            MinY = 0.0;
            MaxY = 0.0;
            Clear();
        }

        public void Clear()
        {
            // NaN makes any comparison with these values false until real positions are stored;
            // the limits are left untouched.
            CurrX = double.NaN;
            CurrY = double.NaN;
            CurrRoll = double.NaN;
        }
    }
}
