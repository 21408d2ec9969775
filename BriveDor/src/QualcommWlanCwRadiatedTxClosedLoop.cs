/*
 * Names a Gen6 transmit tool that accepts only the closed-loop parameter type and adds no
 * behaviour.
 */
using testcommandsharp;

namespace BriveDor
{
    public class QualcommWlanCwRadiatedTxClosedLoop : QualcommWlanRadiatedTxGen6
    {
        public QualcommWlanCwRadiatedTxClosedLoop(QualcommWlanCwRadiatedTxClosedLoopParameters inputParameters)
            : base(inputParameters)
        {
        }
    }
}
