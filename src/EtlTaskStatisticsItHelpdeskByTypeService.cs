/*
 * Rebuilds and serves the per-type IT helpdesk task statistics of one application, stored in the
 * report database. The insert path pulls per-metadata counts from a stored procedure, marks the
 * year's existing rows for deletion, merges the counts into one row per month, project and type
 * value, and saves both changes in one call. The read path filters that table by application and
 * by the inherited query builder, then pages the result.
 */
using Dapper;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.ProjectManagement.Entities.Constants;
using GALREVAN.ProjectManagement.ExtendDB;
using GALREVAN.ProjectManagement.ExtendEntities.IT_Helpdesk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public class EtlTaskStatisticsItHelpdeskByTypeService : BaseEtlTaskStatisticsService, IEtlTaskStatisticsItHelpdeskByTypeService
    {
        private readonly ProjectReportDbContext _dbContext;
        public EtlTaskStatisticsItHelpdeskByTypeService(ProjectReportDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public virtual async Task<Pagination<EtlTaskStatisticsItHelpdeskByType>> GetAllTaskStatisticsItHelpdeskByType(Guid applicationId, BaseTaskStatisticQueryModel queryModel)
        {
            var q = _dbContext.EtlTaskStatisticsItHelpdeskByType.Where(x => x.ApplicationId == applicationId);
            q = BuildQuery(q, queryModel);
            // CurrentPage and PageSize are read through Value, so the query model must carry both.
            return await q.GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }

        public virtual async Task InsertDataTaskStatisticsItHelpdeskByType(Guid applicationId, int year, string taskType)
        {
            var dataResults = await SelectDataTaskStatisticsItHelpdeskByType(applicationId, year, taskType);
            var existYear = _dbContext.EtlTaskStatisticsItHelpdeskByType.Where(x => x.ApplicationId == applicationId && x.Year == year);
            // Removal only marks the year's rows. Nothing is deleted until SaveChangesAsync below,
            // where the new rows are written in the same call.
            _dbContext.EtlTaskStatisticsItHelpdeskByType.RemoveRange(existYear);
            // Rows that share month, year, project, type value, text and application merge, so
            // counts 3 and 4 become one row of 7. A blank value maps to Guid.Empty, a GUID string
            // is parsed, and other text goes through GenerateGuidFromString.
            var entities = dataResults.GroupBy(x => new { x.Month, x.Year, x.ProjectId, x.MetadataFieldValues, x.MetadataFieldValueTexts, x.ApplicationId })
            .Select(x => new EtlTaskStatisticsItHelpdeskByType
            {
                Id = Guid.NewGuid(),
                Year = x.Key.Year,
                ProjectId = x.Key.ProjectId,
                Month = x.Key.Month,     
                TypeValues =  !string.IsNullOrWhiteSpace(x.Key.MetadataFieldValues) ? (x.Key.MetadataFieldValues.IsGuid() ? Guid.Parse(x.Key.MetadataFieldValues) : x.Key.MetadataFieldValues.GenerateGuidFromString())  : Guid.Empty,
                TypeValueTexts = x.Key.MetadataFieldValueTexts,
                NumberTasks = x.Sum(z => z.NumberTasks),
                ApplicationId = x.Key.ApplicationId
            });
            _dbContext.EtlTaskStatisticsItHelpdeskByType.AddRange(entities);

            await _dbContext.SaveChangesAsync();
        }

        protected virtual async Task<IEnumerable<EtlTaskStatisticsByMetadataModel>> SelectDataTaskStatisticsItHelpdeskByType(Guid applicationId, int year, string taskType)
        {
            // Blank task types reach the procedure as null rather than as empty text.
            if (string.IsNullOrWhiteSpace(taskType))
            {
                taskType = null;
            }
            // Dapper maps the procedure's columns onto EtlTaskStatisticsByMetadataModel by name,
            // with the metadata field fixed to Type.
            return await _dbContext.Database.GetDbConnection().QueryAsync<EtlTaskStatisticsByMetadataModel>("TaskStatisticsByMetadata",
                new
                {
                    applicationId,
                    year,
                    taskType,
                    metadataFieldName = "Type"
                },
                commandType: System.Data.CommandType.StoredProcedure);
        }
    }
}
