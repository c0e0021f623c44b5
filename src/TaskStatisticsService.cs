using GALREVAN.ProjectManagement.DB;
using Dapper;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Hangfire;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.ProjectManagement.ExtendEntities;
using GALREVAN.ProjectManagement.Entities.Enums;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    /// <summary>
    /// Starts each statistics rebuild and forwards report queries to the matching per-statistic
    /// service.
    /// </summary>
    public class TaskStatisticsService : ITaskStatisticsService
    {
        private readonly ProjectMngDbContext _dbContext;
        private readonly IEtlTaskStatisticsByAssigneeService _eTlTaskStatisticsByAssigneeService;
        private readonly IEtlTaskStatisticsByStatusService _eTlTaskStatisticsByStatusService;
        private readonly IEtlTaskStatisticsService _eTlTaskStatisticsService;
        private readonly IEtlTaskStatisticsByPriorityService _eTlTaskStatisticsByPriorityService;
        private readonly IEtlTaskStatusStatisticsByProjectService _eTlTaskStatusStatisticsByProjectService;

        public TaskStatisticsService(ProjectMngDbContext dbContext, IEtlTaskStatisticsByAssigneeService eTlTaskStatisticsByAssigneeService,
            IEtlTaskStatisticsByStatusService eTlTaskStatisticsByStatusService,
            IEtlTaskStatisticsService eTlTaskStatisticsService,
            IEtlTaskStatisticsByPriorityService eTlTaskStatisticsByPriorityService,
            IEtlTaskStatusStatisticsByProjectService eTlTaskStatusStatisticsByProjectService)
        {
            _dbContext = dbContext;
            _eTlTaskStatisticsByAssigneeService = eTlTaskStatisticsByAssigneeService;
            _eTlTaskStatisticsByStatusService = eTlTaskStatisticsByStatusService;
            _eTlTaskStatisticsService = eTlTaskStatisticsService;
            _eTlTaskStatisticsByPriorityService = eTlTaskStatisticsByPriorityService;
            _eTlTaskStatusStatisticsByProjectService = eTlTaskStatusStatisticsByProjectService;
        }

        public virtual async Task InsertDataTaskStatisticsByAssignee(Guid applicationId, int year)
        {
            await _eTlTaskStatisticsByAssigneeService.InsertDataTaskStatisticsByAssignee(applicationId, year);
        }

        public virtual async Task InsertDataTaskStatisticsByStatus(Guid applicationId, int year)
        {
            await _eTlTaskStatisticsByStatusService.InsertDataTaskStatisticsByStatus(applicationId, year);
        }

        /// <summary>
        /// Runs TaskStatisticsByMetadataField and maps each row to T, so T must match the columns
        /// it returns.
        /// </summary>
        public virtual async Task<IEnumerable<T>> SelectDataTaskStatisticsByMetadataField<T>(Guid applicationId, int year, string metadataFieldName)
        {
            return await _dbContext.Database.GetDbConnection().QueryAsync<T>("TaskStatisticsByMetadataField",
                new
                {
                    applicationId,
                    year,
                    metadataFieldName
                },
                commandType: System.Data.CommandType.StoredProcedure);
        }

        public virtual async Task InsertDataTaskStatistics(Guid applicationId, int year, string taskType)
        {
            await _eTlTaskStatisticsService.InsertDataTaskStatistics(applicationId, year, taskType);
        }

        /// <summary>
        /// Rebuilds the assignee statistics first, then the status statistics, for one year.
        /// </summary>
        [DisableMultipleQueuedItemsFilter]
        public virtual async Task JobInsertDataTaskStatistics(Guid applicationId, int? year)
        {
            // Without a year, the current local year is used.
            var yearStatistic = year ?? DateTime.Now.Year;
            await InsertDataTaskStatisticsByAssignee(applicationId, yearStatistic);
            await InsertDataTaskStatisticsByStatus(applicationId, yearStatistic);
        }

        /// <summary>
        /// Insight rebuild across all task types: a null task type is passed to the type-aware
        /// rebuilds.
        /// </summary>
        [DisableMultipleQueuedItemsFilter]
        public virtual async Task JobInsertDataTaskStatisticsInsight(Guid applicationId, int? year)
        {
            var yearStatistic = year ?? DateTime.Now.Year;
            // These run in sequence; each waits for the one before it to finish.
            await InsertDataTaskStatistics(applicationId, yearStatistic, null);
            await InsertDataTaskStatisticsByPriority(applicationId, yearStatistic, null);
            await InsertDataTaskStatusStatisticsByProject(applicationId, yearStatistic, null);
            await InsertDataTaskStatisticsByStatus(applicationId, yearStatistic);
        }

        public virtual async Task<Pagination<EtlTaskStatistics>> GetAllTaskStatistics(Guid applicationId, TaskStatisticsQueryModel queryModel)
        {
            return await _eTlTaskStatisticsService.GetAllTaskStatistics(applicationId, queryModel);
        }

        public virtual async Task InsertDataTaskStatisticsByPriority(Guid applicationId, int year, string taskType)
        {
            await _eTlTaskStatisticsByPriorityService.InsertDataTaskStatisticsByPriority(applicationId, year, taskType);
        }

        public virtual async Task<Pagination<EtlTaskStatisticsByPriority>> GetAllTaskStatisticsByPriority(Guid applicationId, TaskStatisticsQueryModel queryModel)
        {
            return await _eTlTaskStatisticsByPriorityService.GetAllTaskStatisticsByPriority(applicationId, queryModel);
        }

        public virtual async Task InsertDataTaskStatusStatisticsByProject(Guid applicationId, int year, string taskType)
        {
            await _eTlTaskStatusStatisticsByProjectService.InsertDataTaskStatusStatisticsByProject(applicationId, year, taskType);
        }

        public virtual async Task<Pagination<EtlTaskStatusStatisticsByProject>> GetAllTaskStatusStatisticsByProject(Guid applicationId, TaskStatisticsQueryModel queryModel)
        {
            return await _eTlTaskStatusStatisticsByProjectService.GetAllTaskStatusStatisticsByProject(applicationId, queryModel);
        }
    }
}
