/*
 * Narrows a query over any report table to the rows matching the year, month and project filters
 * that a query model sets, joining them with AND. It neither sorts nor pages.
 */
using GALREVAN.ProjectManagement.ExtendEntities;
using System.Linq;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    /// <summary>
    /// Filters shared by the statistics reports: year, month and projects. The callers add their
    /// own order.
    /// </summary>
    public class BaseEtlTaskStatisticsService
    {
        /// <summary>
        /// The query stays deferred. With Year 2024, Month null and ProjectIds empty, only the Year
        /// == 2024 condition is added. A null or empty ProjectIds means no project filter, not no
        /// rows.
        /// </summary>
        protected IQueryable<T> BuildQuery<T>(IQueryable<T> query, BaseTaskStatisticQueryModel queryModel) where T : BaseTaskStatisticsEntity
        {
            if (queryModel.Year.HasValue)
            {
                query = query.Where(x => x.Year == queryModel.Year);
            }
            if (queryModel.Month.HasValue)
            {
                query = query.Where(x => x.Month == queryModel.Month);
            }
            if (queryModel.ProjectIds != null && queryModel.ProjectIds.Any())
            {
                // Project ids are matched as text against ProjectId.ToString(), not as Guids.
                query = query.Where(x => queryModel.ProjectIds.Contains(x.ProjectId.ToString()));
            }
            return query;
        }
    }
}
