using System.Collections.Generic;
using System.Linq;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// The latest status reported for each category.
    /// </summary>
    public class HealthCheckService : IHealthCheck
    {
        private readonly SortedList<string, HealthStatus> statuses = new SortedList<string, HealthStatus>();

        public void ReportStatus(HealthStatus status)
        {
            lock (statuses)
                statuses[status.Category] = status;
        }

        public List<HealthStatus> CheckStatus()
        {
            lock (statuses)
                return statuses.Values.ToList();
        }
    }
}
