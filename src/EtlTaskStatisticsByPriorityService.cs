/*
 * Rebuilds and reads a per-year table of task counts by priority for one application.
 * InsertDataTaskStatisticsByPriority takes rows from the TaskStatisticsByPriority stored
 * procedure, optionally narrowed to a task type. It swaps them in for the existing rows of that
 * application and year in a single SaveChangesAsync call. GetAllTaskStatisticsByPriority pages
 * through the stored rows using the inherited query builder.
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
    public class EtlTaskStatisticsByPriorityService : BaseEtlTaskStatisticsService, IEtlTaskStatisticsByPriorityService
    {
        private readonly ProjectReportDbContext _dbContext;

        public EtlTaskStatisticsByPriorityService(ProjectReportDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// CurrentPage and PageSize must be set, since .Value throws when a nullable has no value.
        /// </summary>
        public virtual async Task<Pagination<EtlTaskStatisticsByPriority>> GetAllTaskStatisticsByPriority(Guid applicationId, BaseTaskStatisticQueryModel queryModel)
        {

            var q = _dbContext.EtlTaskStatisticsByPriority.Where(x => x.ApplicationId == applicationId);
            q = BuildQuery(q, queryModel);
            return await q.GetPagedAsync<EtlTaskStatisticsByPriority>(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }

        /// <summary>
        /// The delete matches only application and year, not task type. A run with a task type
        /// therefore leaves just that type's rows for the year.
        /// </summary>
        public virtual async Task InsertDataTaskStatisticsByPriority(Guid applicationId, int year, string taskType)
        {
            var data = await SelectDataTaskStatisticsByPriority(applicationId, year, taskType);
            var rows = _dbContext.EtlTaskStatisticsByPriority.Where(x => x.ApplicationId == applicationId && x.Year == year);
            _dbContext.EtlTaskStatisticsByPriority.RemoveRange(rows);
            _dbContext.EtlTaskStatisticsByPriority.AddRange(data);
            await _dbContext.SaveChangesAsync();
        }

        protected virtual async Task<IEnumerable<EtlTaskStatisticsByPriority>> SelectDataTaskStatisticsByPriority(Guid applicationId, int year, string taskType)
        {
            // A blank or whitespace task type becomes null, so the procedure receives a database
            // null instead of blank text.
            if (string.IsNullOrWhiteSpace(taskType)) taskType = null;
            return await _dbContext.Database.GetDbConnection().QueryAsync<EtlTaskStatisticsByPriority>("TaskStatisticsByPriority",
                new
                {
                    applicationId,
                    year,
                    taskType
                },
                commandType: CommandType.StoredProcedure);
        }
    }
}
