/*
 * Rebuilds and reads a per-year table of task counts by status for one application.
 * InsertDataTaskStatisticsByStatus loads rows from the TaskStatisticsByStatus stored procedure. It
 * replaces the application's rows for that year, deleting and inserting in one SaveChangesAsync
 * call. GetAllTaskStatisticsByStatus pages through the stored rows after BuildQuery narrows them
 * by year, month, project and status.
 */
using Dapper;
using LinqKit;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.ProjectManagement.Entities.Enums;
using GALREVAN.ProjectManagement.ExtendDB;
using GALREVAN.ProjectManagement.ExtendEntities;
using GALREVAN.ProjectManagement.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using System.Data;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public class EtlTaskStatisticsByStatusService : BaseEtlTaskStatisticsService, IEtlTaskStatisticsByStatusService
    {
        private readonly ProjectReportDbContext _dbContext;

        public EtlTaskStatisticsByStatusService(ProjectReportDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public virtual async Task<Pagination<EtlTaskStatisticsByStatus>> GetAllTaskStatisticsByStatus(Guid applicationId, TaskStatisticsByStatusQueryModel queryModel)
        {
            var q = _dbContext.EtlTaskStatisticsByStatus.Where(x => x.ApplicationId == applicationId);

            q = BuildQuery(q, queryModel);
            return await q.GetPagedAsync<EtlTaskStatisticsByStatus>(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }

        public virtual async Task InsertDataTaskStatisticsByStatus(Guid applicationId, int year)
        {

            var data = await SelectDataTaskStatisticsByStatus(applicationId, year);
            // Rows for other years of the same application are untouched. Enumerating this query
            // marks the matching rows deleted until the save.
            var rows = _dbContext.EtlTaskStatisticsByStatus.Where(x => x.ApplicationId == applicationId && x.Year == year);
            _dbContext.EtlTaskStatisticsByStatus.RemoveRange(rows);
            _dbContext.EtlTaskStatisticsByStatus.AddRange(data);
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Dapper maps result columns onto EtlTaskStatisticsByStatus by name, so the returned
        /// entities can be added directly.
        /// </summary>
        protected virtual async Task<IEnumerable<EtlTaskStatisticsByStatus>> SelectDataTaskStatisticsByStatus(Guid applicationId, int year)
        {
            return await _dbContext.Database.GetDbConnection().QueryAsync<EtlTaskStatisticsByStatus>("TaskStatisticsByStatus",
                new
                {
                    applicationId,
                    year
                },
                commandType: CommandType.StoredProcedure);
        }

        private IQueryable<EtlTaskStatisticsByStatus> BuildQuery(IQueryable<EtlTaskStatisticsByStatus> query, TaskStatisticsByStatusQueryModel queryModel)
        {
            // Each filter is ANDed into one growing predicate, and the whole predicate is applied
            // again. Reapplying earlier conditions leaves the result equal to the conjunction of
            // all the filters given.
            var predicate = PredicateBuilder.New<EtlTaskStatisticsByStatus>();
            // Year and Month filter only when set. A missing value leaves that field unrestricted.
            if (queryModel.Year.HasValue)
            {
                predicate = predicate.And(x => x.Year == queryModel.Year);
                query = query.Where(predicate);
            }
            if (queryModel.Month.HasValue)
            {
                predicate = predicate.And(x => x.Month == queryModel.Month);
                query = query.Where(predicate);
            }
            if (queryModel.ProjectIds != null && queryModel.ProjectIds.Any())
            {
                // Project ids are matched against ProjectId converted to text, so ProjectIds must
                // hold ids in that text form.
                predicate = predicate.And(q => queryModel.ProjectIds.Contains(q.ProjectId.ToString()));
                query = query.Where(predicate);
            }
            if (queryModel.StatusObj != null && queryModel.StatusObj.Any())
            {
                // Statuses are compared by their numeric value.
                var listStatus = queryModel.StatusObj.Select(x => Convert.ToInt32(x)).ToList();
                predicate = predicate.And(q => listStatus.Contains(q.Status));
                query = query.Where(predicate);
            }
            // With no sort text, rows are ordered by project before paging.
            if (string.IsNullOrWhiteSpace(queryModel.Sort)) query = query.OrderBy(x => x.ProjectId);
            return query;
        }
    }
}
