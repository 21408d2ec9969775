/*
 * Declares the contract for a disposable positioner that reads and moves to X, Y and roll
 * coordinates, returns home, reads movement limits and system errors, and caps per-axis speeds;
 * each overload taking timeoutSeconds puts it first.
 */
using System;

namespace Pritatro.NexTestEquipment.Positioner.KeysightPavePositioner
{
    public interface IPositioner : IDisposable
    {
        void getCurrentX_Y_Roll(bool useStateTrackingIfAvailable, out double x, out double y, out double roll);
        void getMovementLimits();
        string[] getSystemErrors();
        void moveToHomePosition();
        void moveToHomePosition(double timeoutSeconds);
        void moveToX_Y_Roll(double x, double y, double roll);
        void moveToX_Y_Roll(double timeoutSeconds, double x, double y, double roll);
        void setMaxRollSpeed(double degreesPerSecond);
        void setMaxXSpeed(double mmPerSecond);
        void setMaxYSpeed(double mmPerSecond);
        void setMaxZSpeed(double mmPerSecond);
    }
}
