/*
 * Keeps yearly task statistics for an application by replacing them with the rows returned from
 * the stored procedure TaskStatistics, and serves the stored rows in pages. The procedure's rows
 * are stored as returned, with no grouping. A rebuild is scoped to one application and one year.
 */
using Dapper;

using Microsoft.EntityFrameworkCore;

using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.ProjectManagement.ExtendDB;
using GALREVAN.ProjectManagement.ExtendEntities;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public class EtlTaskStatisticsService : BaseEtlTaskStatisticsService, IEtlTaskStatisticsService
    {
        private readonly ProjectReportDbContext _dbContext;

        public EtlTaskStatisticsService(ProjectReportDbContext dbContext) : base()
        {
            _dbContext = dbContext;
        }

        public virtual async Task<Pagination<EtlTaskStatistics>> GetAllTaskStatistics(Guid applicationId, BaseTaskStatisticQueryModel queryModel)
        {
            // Limiting to the application before BuildQuery keeps other applications' rows out of
            // every page.
            var q = _dbContext.EtlTaskStatistics.Where(x => x.ApplicationId == applicationId);

            q = BuildQuery(q, queryModel);

            // The query model must set CurrentPage and PageSize, because .Value throws when either
            // is null.
            return await q.GetPagedAsync(
               queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }

        /// <summary>
        /// Insert data task statistics
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public virtual async Task InsertDataTaskStatistics(Guid applicationId, int year, string taskType)
        {
            var data = await SelectDataTaskStatistics(applicationId, year, taskType);
            // The delete and insert are both pending until SaveChangesAsync, which writes them in
            // one transaction. A failed save therefore leaves the old year intact.
            var rows = _dbContext.EtlTaskStatistics.Where(x => x.ApplicationId == applicationId && x.Year == year);
            _dbContext.EtlTaskStatistics.RemoveRange(rows);
            _dbContext.EtlTaskStatistics.AddRange(data);
            await _dbContext.SaveChangesAsync();
        }

        protected virtual async Task<IEnumerable<EtlTaskStatistics>> SelectDataTaskStatistics(Guid applicationId, int year, string taskType)
        {
            // Whitespace or empty task types become null before they reach the procedure.
            if (string.IsNullOrWhiteSpace(taskType))
                taskType = null;
            return await _dbContext.Database.GetDbConnection().QueryAsync<EtlTaskStatistics>("TaskStatistics", new
            {
                applicationId,
                year,
                taskType,
            }, commandType: CommandType.StoredProcedure);
        }
    }
}
