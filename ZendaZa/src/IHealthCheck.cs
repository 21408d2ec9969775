/*
 * Declares a place where HealthStatus entries are reported and read back as a list.
 */
using System.Collections.Generic;

namespace ZendaZa
{
    public interface IHealthCheck
    {
        void ReportStatus(HealthStatus status);
        List<HealthStatus> CheckStatus();
    }
}
