/*
 * Rebuilds and pages monthly helpdesk task counts, keyed by project and by the value of the
 * metadata field "Service". InsertDataTaskStatisticsItHelpdeskByService runs the stored procedure
 * TaskStatisticsByMetadata through Dapper on the context's own connection. It then merges rows
 * that share the same key and replaces the stored rows for that application and year.
 * GetAllTaskStatisticsItHelpdeskByService later reads those stored rows back one page at a time.
 */
using Dapper;

using Microsoft.EntityFrameworkCore;

using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.ProjectManagement.ExtendDB;
using GALREVAN.ProjectManagement.ExtendEntities;
using GALREVAN.ProjectManagement.ExtendEntities.IT_Helpdesk;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    /// <summary>
    /// Keeps helpdesk task counts per month, project and service value, built from the metadata
    /// statistics procedure with the "Service" metadata field.
    /// </summary>
    public class EtlTaskStatisticsItHelpdeskByServiceService : BaseEtlTaskStatisticsService, IEtlTaskStatisticsItHelpdeskByServiceService
    {
        private readonly ProjectReportDbContext _dbContext;

        public EtlTaskStatisticsItHelpdeskByServiceService(ProjectReportDbContext dbContext) : base()
        {
            _dbContext = dbContext;
        }

        public virtual async Task<Pagination<EtlTaskStatisticsItHelpdeskByService>> GetAllTaskStatisticsItHelpdeskByService(Guid applicationId, BaseTaskStatisticQueryModel queryModel)
        {
            // The filter on the application comes first, so BuildQuery and paging only ever see
            // this application's rows.
            var q = _dbContext.EtlTaskStatisticsItHelpdeskByService.Where(x => x.ApplicationId == applicationId);

            q = BuildQuery(q, queryModel);

            // CurrentPage and PageSize are nullable and read with .Value, so the query model must
            // set both or an InvalidOperationException is thrown.
            return await q.GetPagedAsync(
               queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }

        /// <summary>
        /// Insert data statistics task status by Itservicehelpdesk
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public virtual async Task InsertDataTaskStatisticsItHelpdeskByService(Guid applicationId, int year, string taskType)
        {
            var data = await SelectDataTaskStatisticsItHelpdeskByService(applicationId, year, taskType);
            // Removing the year's old rows and adding the new ones are only tracked here. The
            // single SaveChangesAsync below writes both, and EF Core runs it in one transaction,
            // so a failure keeps the previous rows.
            var rows = _dbContext.EtlTaskStatisticsItHelpdeskByService.Where(x => x.ApplicationId == applicationId && x.Year == year);
            _dbContext.EtlTaskStatisticsItHelpdeskByService.RemoveRange(rows);

            // Procedure rows with equal month, year, project, value, value text and application
            // become one row whose NumberTasks is their sum. For example, two March rows for one
            // project and value with 3 and 4 tasks give one row with 7. A value that parses as a
            // GUID is stored as that GUID. Any other non-blank value gets the GUID from
            // GuidUtils.GenerateGuidFromString, and a blank one gets Guid.Empty.
            var res = data.GroupBy(x => new
            {
                x.Month,
                x.Year,
                x.ProjectId,
                x.MetadataFieldValues,
                x.MetadataFieldValueTexts,
                x.ApplicationId
            }).Select(x => new EtlTaskStatisticsItHelpdeskByService()
            {
                Id = Guid.NewGuid(),
                Year = x.Key.Year,
                ProjectId = x.Key.ProjectId,
                Month = x.Key.Month,
                ServiceValues = !string.IsNullOrWhiteSpace(x.Key.MetadataFieldValues)
                                        ? (Utils.IsGuid(x.Key.MetadataFieldValues) ? Guid.Parse(x.Key.MetadataFieldValues) : GuidUtils.GenerateGuidFromString(x.Key.MetadataFieldValues))
                                        : Guid.Empty, // metadata value
                ServiceValueTexts = x.Key.MetadataFieldValueTexts,
                NumberTasks = x.Sum(z => z.NumberTasks),
                ApplicationId = x.Key.ApplicationId
            });

            // The Select is lazy, so the mapping and each Guid.NewGuid run when AddRange
            // enumerates it.
            _dbContext.EtlTaskStatisticsItHelpdeskByService.AddRange(res);
            await _dbContext.SaveChangesAsync();
        }

        protected virtual async Task<IEnumerable<EtlTaskStatisticsByMetadataModel>> SelectDataTaskStatisticsItHelpdeskByService(Guid applicationId, int year, string taskType)
        {
            // A blank or whitespace-only task type is sent as null, so "" and " " reach the
            // procedure the same way.
            if (string.IsNullOrWhiteSpace(taskType))
                taskType = null;
            return await _dbContext.Database.GetDbConnection().QueryAsync<EtlTaskStatisticsByMetadataModel>("TaskStatisticsByMetadata", new
            {
                applicationId,
                year,
                taskType,
                metadataFieldName = "Service",
            }, commandType: CommandType.StoredProcedure);
        }
    }
}
