/*
 * Rebuilds and reads a per-year table of task counts by assignee unit for one application.
 * InsertDataTaskStatisticsByAssignee gets raw rows from the TaskStatisticsByAssignee stored
 * procedure through the DbContext's connection. It splits each row's assignee list into units and
 * sums task counts per unit, year, month and project. The old rows for that application and year
 * are marked for deletion, the new rows are added, and one SaveChangesAsync call writes both.
 * GetAllTaskStatisticsByAssignee reads the stored table back one page at a time, filtered by
 * application and the query model.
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
    public class EtlTaskStatisticsByAssigneeService : BaseEtlTaskStatisticsService, IEtlTaskStatisticsByAssigneeService
    {
        private readonly ProjectReportDbContext _dbContext;

        public EtlTaskStatisticsByAssigneeService(ProjectReportDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Scopes to one application before the query model's filters apply. CurrentPage and
        /// PageSize are read with .Value, so both must be set or an InvalidOperationException is
        /// thrown.
        /// </summary>
        public async Task<Pagination<EtlTaskStatisticsByAssignee>> GetAllTaskStatisticsByAssignee(Guid applicationId, TaskStatisticsByAssigneeQueryModel queryModel)
        {
            var q = _dbContext.EtlTaskStatisticsByAssignee.Where(x => x.ApplicationId == applicationId);

            q = BuildQuery(q, queryModel);
            return await q.GetPagedAsync<EtlTaskStatisticsByAssignee>(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }

        public virtual async Task InsertDataTaskStatisticsByAssignee(Guid applicationId, int year)
        {
            // A row whose assignee text gave no list has no unit to be counted under.
            var data = (await SelectDataTaskStatisticsByAssignee(applicationId, year)).Where(x => x.AssigneeObj != null).ToList();
            // Enumerating this query loads the existing rows for the application and year and
            // marks them deleted. Nothing is removed until SaveChangesAsync runs below, together
            // with the inserts.
            var rows = _dbContext.EtlTaskStatisticsByAssignee.Where(x => x.ApplicationId == applicationId && x.Year == year);
            _dbContext.EtlTaskStatisticsByAssignee.RemoveRange(rows);
            var assigneeUnits = new List<string>();
            var listAssignee = data.Select(s => s.AssigneeObj).ToList();
            if (listAssignee != null && listAssignee.Any())
            {
                // Collects each unit named in any row once, in first-seen order. With no rows the
                // list stays empty and only the deletion is saved.
                foreach (var assignees in listAssignee)
                {
                    assigneeUnits = assigneeUnits.Concat(assignees).Distinct().ToList();
                }
            }

            var lstInsert = new List<EtlTaskStatisticsByAssignee>();
            if (assigneeUnits != null && assigneeUnits.Any())
            {
                foreach (var assigneeUnit in assigneeUnits)
                {
                    // A row naming several units counts in full under each of them. For example, a
                    // row with units U1 and U2 and 3 tasks, plus a row with only U1 and 2 tasks in
                    // the same month and project, gives U1 = 5 and U2 = 3.
                    var listByUnit = data.Where(w => w.AssigneeObj.Contains(assigneeUnit)).ToList();
                    if (listByUnit != null && listByUnit.Any())
                    {
                        lstInsert.AddRange(
                           listByUnit.GroupBy(row => new
                           {
                               row.Year,
                               row.Month,
                               row.ProjectId,
                               row.ProjectName,
                               row.ApplicationId
                           })
                            .Select(g => new EtlTaskStatisticsByAssignee
                            {
                                Id = Guid.NewGuid(),
                                Year = g.Key.Year,
                                Month = g.Key.Month,
                                ProjectId = g.Key.ProjectId,
                                ProjectName = g.Key.ProjectName,
                                AssigneeUnit = assigneeUnit,
                                NumberTasks = g.Sum(x => x.NumberTasks),
                                ApplicationId = g.Key.ApplicationId
                            })
                            .ToList()
                        );
                    }
                }
            }
            _dbContext.EtlTaskStatisticsByAssignee.AddRange(lstInsert);
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Passes the application id and year to the stored procedure as named parameters, and
        /// Dapper maps each result row onto the model by column name.
        /// </summary>
        protected virtual async Task<IEnumerable<EtlTaskStatisticsByAssigneeModel>> SelectDataTaskStatisticsByAssignee(Guid applicationId, int year)
        {
            return await _dbContext.Database.GetDbConnection().QueryAsync<EtlTaskStatisticsByAssigneeModel>("TaskStatisticsByAssignee",
                new
                {
                    applicationId,
                    year
                },
                commandType: CommandType.StoredProcedure);
        }

        private IQueryable<EtlTaskStatisticsByAssignee> BuildQuery(IQueryable<EtlTaskStatisticsByAssignee> query, TaskStatisticsByAssigneeQueryModel queryModel)
        {
            query = base.BuildQuery(query, queryModel);
            // Keeps only rows whose unit is in the requested list. A null or empty list applies no
            // unit filter.
            if (queryModel.AssigneeObj != null && queryModel.AssigneeObj.Any())
            {
                query = query.Where(x => queryModel.AssigneeObj.Contains(x.AssigneeUnit));
            }
            // With no sort text, falls back to ordering by unit so paging runs over an ordered
            // set.
            if (string.IsNullOrWhiteSpace(queryModel.Sort))
            {
                query = query.OrderBy(x => x.AssigneeUnit);
            }

            return query;
        }
    }
}
