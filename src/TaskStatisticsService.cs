/*
 * Acts as one entry point for task statistics: each insert and read method forwards to a dedicated
 * ETL service, and two job methods chain several rebuilds for one year. One generic query reads
 * per-metadata-field counts straight from the project management database through a stored
 * procedure, mapping its columns onto any caller-chosen type. The jobs await each rebuild before
 * starting the next, so an exception in one stops the rest.
 */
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
    public class TaskStatisticsService : ITaskStatisticsService
    {
        /// <summary>
        /// The project management context is used only for its connection, by
        /// SelectDataTaskStatisticsByMetadataField.
        /// </summary>
        private readonly ProjectMngDbContext _dbContext;
        private readonly IEtlTaskStatisticsByAssigneeService _etlTaskStatisticsByAssigneeService;
        private readonly IEtlTaskStatisticsByStatusService _etlTaskStatisticsByStatusService;
        private readonly IEtlTaskStatisticsService _etlTaskStatisticsService;
        private readonly IEtlTaskStatisticsByPriorityService _etlTaskStatisticsByPriorityService;
        private readonly IEtlTaskStatusStatisticsByProjectService _etlTaskStatusStatisticsByProjectService;

        public TaskStatisticsService(ProjectMngDbContext dbContext, IEtlTaskStatisticsByAssigneeService etlTaskStatisticsByAssigneeService,
            IEtlTaskStatisticsByStatusService etlTaskStatisticsByStatusService,
            IEtlTaskStatisticsService etlTaskStatisticsService,
            IEtlTaskStatisticsByPriorityService etlTaskStatisticsByPriorityService,
            IEtlTaskStatusStatisticsByProjectService etlTaskStatusStatisticsByProjectService)
        {
            _dbContext = dbContext;
            _etlTaskStatisticsByAssigneeService = etlTaskStatisticsByAssigneeService;
            _etlTaskStatisticsByStatusService = etlTaskStatisticsByStatusService;
            _etlTaskStatisticsService = etlTaskStatisticsService;
            _etlTaskStatisticsByPriorityService = etlTaskStatisticsByPriorityService;
            _etlTaskStatusStatisticsByProjectService = etlTaskStatusStatisticsByProjectService;
        }

        /// <summary>
        /// Each insert method awaits its ETL service, so the caller's task ends only when that
        /// rebuild does.
        /// </summary>
        public virtual async Task InsertDataTaskStatisticsByAssignee(Guid applicationId, int year)
        {
            await _etlTaskStatisticsByAssigneeService.InsertDataTaskStatisticsByAssignee(applicationId, year);
        }

        public virtual async Task InsertDataTaskStatisticsByStatus(Guid applicationId, int year)
        {
            await _etlTaskStatisticsByStatusService.InsertDataTaskStatisticsByStatus(applicationId, year);
        }

        /// <summary>
        /// Dapper maps the procedure's result columns onto T by name, so T needs properties that
        /// match those columns. Nothing is saved.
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

        /// <summary>
        /// The task type is forwarded as given, including null.
        /// </summary>
        public virtual async Task InsertDataTaskStatistics(Guid applicationId, int year, string taskType)
        {
            await _etlTaskStatisticsService.InsertDataTaskStatistics(applicationId, year, taskType);
        }

        [DisableMultipleQueuedItemsFilter]
        public virtual async Task JobInsertDataTaskStatistics(Guid applicationId, int? year)
        {
            // A missing year falls back to the local clock's current year.
            var yearStatistic = year ?? DateTime.Now.Year;
            // Assignee counts are rebuilt before status counts. If the first throws, the second
            // does not run.
            await InsertDataTaskStatisticsByAssignee(applicationId, yearStatistic);
            await InsertDataTaskStatisticsByStatus(applicationId, yearStatistic);
        }

        [DisableMultipleQueuedItemsFilter]
        public virtual async Task JobInsertDataTaskStatisticsInsight(Guid applicationId, int? year)
        {
            var yearStatistic = year ?? DateTime.Now.Year;
            // The insight job passes null as the task type to the three rebuilds that take one,
            // unlike the IT helpdesk job, which passes fixed types.
            await InsertDataTaskStatistics(applicationId, yearStatistic, null);
            await InsertDataTaskStatisticsByPriority(applicationId, yearStatistic, null);
            await InsertDataTaskStatusStatisticsByProject(applicationId, yearStatistic, null);
            // Status counts come last and take no task type.
            await InsertDataTaskStatisticsByStatus(applicationId, yearStatistic);
        }

        /// <summary>
        /// Reads simply return the ETL service's page. No filtering happens in this class.
        /// </summary>
        public virtual async Task<Pagination<EtlTaskStatistics>> GetAllTaskStatistics(Guid applicationId, TaskStatisticsQueryModel queryModel)
        {
            return await _etlTaskStatisticsService.GetAllTaskStatistics(applicationId, queryModel);
        }

        public virtual async Task InsertDataTaskStatisticsByPriority(Guid applicationId, int year, string taskType)
        {
            await _etlTaskStatisticsByPriorityService.InsertDataTaskStatisticsByPriority(applicationId, year, taskType);
        }

        public virtual async Task<Pagination<EtlTaskStatisticsByPriority>> GetAllTaskStatisticsByPriority(Guid applicationId, TaskStatisticsQueryModel queryModel)
        {
            return await _etlTaskStatisticsByPriorityService.GetAllTaskStatisticsByPriority(applicationId, queryModel);
        }

        public virtual async Task InsertDataTaskStatusStatisticsByProject(Guid applicationId, int year, string taskType)
        {
            await _etlTaskStatusStatisticsByProjectService.InsertDataTaskStatusStatisticsByProject(applicationId, year, taskType);
        }

        /// <summary>
        /// Paging and filters for status by project are handled entirely by the ETL service.
        /// </summary>
        public virtual async Task<Pagination<EtlTaskStatusStatisticsByProject>> GetAllTaskStatusStatisticsByProject(Guid applicationId, TaskStatisticsQueryModel queryModel)
        {
            return await _etlTaskStatusStatisticsByProjectService.GetAllTaskStatusStatisticsByProject(applicationId, queryModel);
        }
    }
}
