/*
 * Groups the IT helpdesk statistics. Read calls pass through to the per-service and per-type ETL
 * services, inserts fix the task type to TaskType.Task, and the job rebuilds five statistic sets
 * for one year. The job first runs three rebuilds from the shared task statistics service, then
 * this class's per-service and per-type helpdesk rebuilds.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Hangfire;
using GALREVAN.ProjectManagement.Entities.Constants;
using GALREVAN.ProjectManagement.Models;
using GALREVAN.ProjectManagement.ExtendEntities.IT_Helpdesk;
using System;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public class TaskStatisticsItHelpdeskService : ITaskStatisticsItHelpdeskService
    {
        /// <summary>
        /// Supplies the general, per-priority and status-by-project rebuilds that the job runs
        /// before the helpdesk ones.
        /// </summary>
        private readonly ITaskStatisticsService _taskStatisticsService;
        private readonly IEtlTaskStatisticsItHelpdeskByServiceService _etlTaskStatisticsItHelpdeskByServiceService;
        private readonly IEtlTaskStatisticsItHelpdeskByTypeService _etlTaskStatisticsItHelpdeskByTypeService;
        public TaskStatisticsItHelpdeskService(ITaskStatisticsService taskStatisticsService, IEtlTaskStatisticsItHelpdeskByServiceService etlTaskStatisticsItHelpdeskByServiceService, IEtlTaskStatisticsItHelpdeskByTypeService etlTaskStatisticsItHelpdeskByTypeService)
        {
            _taskStatisticsService = taskStatisticsService;
            _etlTaskStatisticsItHelpdeskByServiceService = etlTaskStatisticsItHelpdeskByServiceService;
            _etlTaskStatisticsItHelpdeskByTypeService = etlTaskStatisticsItHelpdeskByTypeService;
        }

        public virtual async Task InsertDataTaskStatisticsItHelpdeskByService(Guid applicationId, int year)
        {
            // The task type is fixed here, so callers of this method cannot choose it.
            await _etlTaskStatisticsItHelpdeskByServiceService.InsertDataTaskStatisticsItHelpdeskByService(applicationId, year, TaskType.Task);
        }

        /// <summary>
        /// The query model is passed through unchanged. Filtering and paging are left to the ETL
        /// service.
        /// </summary>
        public virtual async Task<Pagination<ExtendEntities.IT_Helpdesk.EtlTaskStatisticsItHelpdeskByService>> GetAllTaskStatisticsItHelpdeskByService(Guid applicationId, TaskStatisticsQueryModel queryModel)
        {
            return await _etlTaskStatisticsItHelpdeskByServiceService.GetAllTaskStatisticsItHelpdeskByService(applicationId, queryModel);
        }

        public virtual async Task InsertDataTaskStatisticsItHelpdeskByType(Guid applicationId, int year)
        {
            // As with the per-service rebuild, the type rebuild always receives TaskType.Task.
            await _etlTaskStatisticsItHelpdeskByTypeService.InsertDataTaskStatisticsItHelpdeskByType(applicationId, year, TaskType.Task);
        }

        public virtual async Task<Pagination<EtlTaskStatisticsItHelpdeskByType>> GetAllTaskStatisticsItHelpdeskByType(Guid applicationId, TaskStatisticsQueryModel queryModel)
        {
            return await _etlTaskStatisticsItHelpdeskByTypeService.GetAllTaskStatisticsItHelpdeskByType(applicationId, queryModel);           
        }

        /// <summary>
        /// The attribute from the Hangfire framework namespace is applied to this job entry point.
        /// </summary>
        [DisableMultipleQueuedItemsFilter]
        public virtual async Task JobInsertDataTaskStatisticsItHelpdesk(Guid applicationId, int? year, bool isAwait)
        {
            // A missing year falls back to DateTime.Now.Year, the year of the server's local clock
            // at the moment the job runs.
            var yearStatistic = year ?? DateTime.Now.Year;
            // Either way the five rebuilds run one after another, as they share this scope's
            // report context, and this job finishes only after all of them.
            if (isAwait)
            {
                await _taskStatisticsService.InsertDataTaskStatistics(applicationId, yearStatistic, TaskType.Task);
                await _taskStatisticsService.InsertDataTaskStatisticsByPriority(applicationId, yearStatistic, TaskType.Task);
                // Status by project is rebuilt for subtasks, while every other rebuild in this
                // branch uses TaskType.Task.
                await _taskStatisticsService.InsertDataTaskStatusStatisticsByProject(applicationId, yearStatistic, TaskType.Subtask);
                await InsertDataTaskStatisticsItHelpdeskByService(applicationId, yearStatistic);
                await InsertDataTaskStatisticsItHelpdeskByType(applicationId, yearStatistic);
            }
            else
            {
                await _taskStatisticsService.InsertDataTaskStatistics(applicationId, yearStatistic, TaskType.Task);
                await _taskStatisticsService.InsertDataTaskStatisticsByPriority(applicationId, yearStatistic, TaskType.Task);
                // As in the other branch, status by project uses TaskType.Subtask.
                await _taskStatisticsService.InsertDataTaskStatusStatisticsByProject(applicationId, yearStatistic, TaskType.Subtask);
                await InsertDataTaskStatisticsItHelpdeskByService(applicationId, yearStatistic);
                await InsertDataTaskStatisticsItHelpdeskByType(applicationId, yearStatistic);
            }
        }
        
    }
}
