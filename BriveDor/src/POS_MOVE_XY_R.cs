/*
 * Moves the positioner to the public x, y and roll fields, each 0.0 unless set, by building a
 * PositionerMoveXYRollParameters and calling Testapplication_NSFT.PositionerMoveXYRoll_TEST; only
 * a return of 0 passes.
 */
using System;
using ZendaZa;
using testapplication;

namespace BriveDor
{
    public class POS_MOVE_XY_R : RfTest
    {
        public double x = 0.0;
        public double y = 0.0;
        public double roll = 0.0;

        protected string TAG
        {
            get
            {
                // FullName includes the namespace, giving "BriveDor.POS_MOVE_XY_R", unlike the
                // plain Name used by the other steps.
                return GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = -1;
            try
            {
                // No StatusSpec is set here; with OverrideStatusSpec at Yes, the parameter class
                // disables that parameter.
                PositionerMoveXYRollParameters ts = new PositionerMoveXYRollParameters()
                {
                    // Always using this.
                    OverrideStatusSpec = YesNoParameter.Yes,
                    roll = this.roll,
                    x = this.x,
                    y = this.y,
                    TestName = TAG
                };
                result = Testapplication_NSFT.PositionerMoveXYRoll_TEST(ts);
            }
            catch (Exception e)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                result = -1;
            }

            if (result != 0)
            {
                return StepResult.Failed;
            }

            return StepResult.Passed;
        }
    }
}
