/*
 * Replaces and pages task status statistics per project, read from the stored procedure
 * TaskStatusStatisticsByProject. Each rebuild selects the procedure's rows for one application,
 * year and optional task type. It then swaps the stored rows of that application and year for them
 * in a single save. Reads filter by application and pass through BuildQuery before paging.
 */
using Dapper;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.ProjectManagement.ExtendDB;
using GALREVAN.ProjectManagement.ExtendEntities;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

using static Dapper.SqlMapper;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public class EtlTaskStatusStatisticsByProjectService : BaseEtlTaskStatisticsService, IEtlTaskStatusStatisticsByProjectService
    {
        private readonly ProjectReportDbContext _dbContext;

        public EtlTaskStatusStatisticsByProjectService(ProjectReportDbContext dbContext) : base()
        {
            _dbContext = dbContext;
        }

        public virtual async Task<Pagination<EtlTaskStatusStatisticsByProject>> GetAllTaskStatusStatisticsByProject(Guid applicationId, BaseTaskStatisticQueryModel queryModel)
        {
            // The application filter is applied before BuildQuery, so every page belongs to one
            // application.
            var q = _dbContext.EtlTaskStatusStatisticsByProject.Where(x => x.ApplicationId == applicationId);

            q = BuildQuery(q, queryModel);

            // Both page fields of the query model are read with .Value and must be non-null.
            return await q.GetPagedAsync(
               queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }

        /// <summary>
        /// Insert data statistics task status by projects
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public virtual async Task InsertDataTaskStatusStatisticsByProject(Guid applicationId, int year, string taskType)
        {
            var data = await SelectDataTaskStatusStatisticsByProject(applicationId, year, taskType);
            // Every stored row of this application and year is removed, whatever its task type,
            // and only then replaced by the procedure's rows. The removal and insert become one
            // transaction in SaveChangesAsync.
            var taskStatusStatisticsByProjects = _dbContext.EtlTaskStatusStatisticsByProject.Where(x => x.ApplicationId == applicationId && x.Year == year);
            _dbContext.EtlTaskStatusStatisticsByProject.RemoveRange(taskStatusStatisticsByProjects);
            _dbContext.EtlTaskStatusStatisticsByProject.AddRange(data);
            await _dbContext.SaveChangesAsync();
        }

        protected virtual async Task<IEnumerable<EtlTaskStatusStatisticsByProject>> SelectDataTaskStatusStatisticsByProject(Guid applicationId, int year, string taskType)
        {
            // A blank task type is sent as null rather than as an empty or whitespace string.
            if (string.IsNullOrWhiteSpace(taskType))
                taskType = null;
            // Dapper maps result columns onto EtlTaskStatusStatisticsByProject by name.
            return await _dbContext.Database.GetDbConnection().QueryAsync<EtlTaskStatusStatisticsByProject>("TaskStatusStatisticsByProject", new
            {
                applicationId,
                year,
                taskType,
            }, commandType: CommandType.StoredProcedure);
        }
    }
}
