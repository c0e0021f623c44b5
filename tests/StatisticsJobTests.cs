/*
 * Integration tests for the jobs that rebuild an application's statistics tables in
 * ProjectReportDbContext from its tasks in ProjectMngDbContext, and for the report services that
 * read those tables back. Each test seeds projects, runs a job for one application and year, then
 * reads a report and compares its rows as compact "a:b:c" strings. They cover how assignee lists,
 * statuses, priorities, task types and metadata values are counted, and how reports filter, sort
 * and page. They also check that a rebuild replaces only its own year and application, and which
 * connection string the report context picks.
 */
using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.DB;
using GALREVAN.ProjectManagement.Entities.Constants;
using GALREVAN.ProjectManagement.Entities.Enums;
using GALREVAN.ProjectManagement.Entities.Models;
using GALREVAN.ProjectManagement.ExtendBusiness.Statistics;
using GALREVAN.ProjectManagement.ExtendDB;
using GALREVAN.ProjectManagement.ExtendEntities;
using GALREVAN.ProjectManagement.ExtendEntities.IT_Helpdesk;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace GALREVAN.IntegratedProjectManagement.Tests
{
    public class StatisticsJobTests
    {
        private readonly IServiceProvider _services = TestHost.Build();
        private readonly Guid _applicationId = Guid.NewGuid();

        /// <summary>
        /// Tasks fall on the 10th of the month, and the year defaults to 2025, the year most jobs
        /// here are run for.
        /// </summary>
        private static ProjectTask NewTask(int month, int status = 0, int priority = 0, string type = null, string assignee = null, int year = 2025)
        {
            return new ProjectTask { CreatedDate = new DateTime(year, month, 10), Status = status, Priority = priority, Type = type, Assignee = assignee };
        }

        [Fact]
        public async Task JobInsertDataTaskStatistics_splits_assignee_lists_into_units_and_counts_statuses_of_this_year()
        {
            // The job gets a null year below, and the expected rows carry this year and leave last
            // year's task out, so null means the current year.
            var year = DateTime.Now.Year;
            // Unit A is in two March tasks and unit B in three; "C" is not a list and the month-4
            // task has no assignee, so neither yields a unit. All four March status-1 tasks still
            // count for status, giving 3:1:4, and the month-4 task gives 4:3:1.
            var projectId = await _services.AddProjectAsync(_applicationId, "Alpha",
                NewTask(3, status: 1, assignee: "[\"A\",\"B\"]", year: year),
                NewTask(3, status: 1, assignee: "[\"B\",\"A\"]", year: year),
                NewTask(3, status: 1, assignee: "[\"B\"]", year: year),
                // Assignee text that is not a list gives no unit and does not stop the rebuild.
                NewTask(3, status: 1, assignee: "\"C\"", year: year),
                NewTask(4, status: 3, year: year),
                NewTask(3, status: 1, assignee: "[\"A\"]", year: year - 1));

            await _services.Service<ITaskStatisticsService>().JobInsertDataTaskStatistics(_applicationId, null);

            var byAssignee = await _services.Service<IEtlTaskStatisticsByAssigneeService>().GetAllTaskStatisticsByAssignee(_applicationId,
                new TaskStatisticsByAssigneeQueryModel { CurrentPage = 1, PageSize = 10 });
            // No sort is given, so the rows come out ordered by unit, A before B.
            Assert.Equal(new[] { "A:3:2", "B:3:3" }, byAssignee.Content.Select(x => $"{x.AssigneeUnit}:{x.Month}:{x.NumberTasks}"));
            Assert.All(byAssignee.Content, x => Assert.Equal(("Alpha", projectId, year), (x.ProjectName, x.ProjectId, x.Year)));

            var byStatus = await _services.Service<IEtlTaskStatisticsByStatusService>().GetAllTaskStatisticsByStatus(_applicationId,
                new TaskStatisticsByStatusQueryModel { CurrentPage = 1, PageSize = 10, Sort = "Month" });
            Assert.Equal(new[] { "3:1:4", "4:3:1" }, byStatus.Content.Select(x => $"{x.Month}:{x.Status}:{x.NumberTasks}"));
        }

        [Fact]
        public async Task JobInsertDataTaskStatisticsInsight_counts_every_task_type()
        {
            // January has two status-0/priority-1 tasks and one status-3/priority-2 subtask, and
            // February has one status-3/priority-2 task. Counting the subtask gives January 3 and
            // February 1.
            await _services.AddProjectAsync(_applicationId, "Alpha",
                NewTask(1, status: 0, priority: 1), NewTask(1, status: 0, priority: 1),
                NewTask(1, status: 3, priority: 2, type: TaskType.Subtask), NewTask(2, status: 3, priority: 2));

            await _services.Service<ITaskStatisticsService>().JobInsertDataTaskStatisticsInsight(_applicationId, 2025);

            var query = new TaskStatisticsQueryModel { CurrentPage = 1, PageSize = 10, Sort = "Month" };
            var overall = await _services.Service<ITaskStatisticsService>().GetAllTaskStatistics(_applicationId, query);
            Assert.Equal(new[] { "1:3", "2:1" }, overall.Content.Select(x => $"{x.Month}:{x.NumberTasks}"));
            // The same query object is reused, and only its sort changes between the reports.
            query.Sort = "Month, Priority";
            var byPriority = await _services.Service<ITaskStatisticsService>().GetAllTaskStatisticsByPriority(_applicationId, query);
            Assert.Equal(new[] { "1:1:2", "1:2:1", "2:2:1" }, byPriority.Content.Select(x => $"{x.Month}:{x.Priority}:{x.NumberTasks}"));
            query.Sort = "Month, Status";
            var statusByProject = await _services.Service<ITaskStatisticsService>().GetAllTaskStatusStatisticsByProject(_applicationId, query);
            Assert.Equal(new[] { "1:0:2", "1:3:1", "2:3:1" }, statusByProject.Content.Select(x => $"{x.Month}:{x.Status}:{x.NumberTasks}"));
            var byStatus = await _services.Service<IEtlTaskStatisticsByStatusService>().GetAllTaskStatisticsByStatus(_applicationId,
                new TaskStatisticsByStatusQueryModel { CurrentPage = 1, PageSize = 10, Sort = "Month, Status" });
            Assert.Equal(new[] { "1:0:2", "1:3:1", "2:3:1" }, byStatus.Content.Select(x => $"{x.Month}:{x.Status}:{x.NumberTasks}"));
        }

        /// <summary>
        /// AddProjectAsync assigns the task ids, so the metadata rows can only be added after the
        /// project is stored. Email gets a Guid service value and a Type value, while Printer and
        /// the subtask share the plain value "Printer".
        /// </summary>
        private async Task<(ProjectTask Email, ProjectTask Printer, ProjectTask Subtask)> AddHelpdeskTasksAsync(Guid emailService)
        {
            var tasks = (Email: NewTask(5, status: 1, priority: 2), Printer: NewTask(5, status: 0, priority: 2),
                Subtask: NewTask(5, status: 2, type: TaskType.Subtask));
            await _services.AddProjectAsync(_applicationId, "Helpdesk", tasks.Email, tasks.Printer, tasks.Subtask);
            await _services.AddMetadataAsync(tasks.Email.Id, "Service", emailService.ToString(), "Email");
            await _services.AddMetadataAsync(tasks.Printer.Id, "Service", "Printer", "Máy in");
            await _services.AddMetadataAsync(tasks.Subtask.Id, "Service", "Printer", "Máy in");
            await _services.AddMetadataAsync(tasks.Email.Id, "Type", "Incident", "Sự cố");
            return tasks;
        }

        /// <summary>
        /// Both values of isAwait must give the same tables.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task JobInsertDataTaskStatisticsItHelpdesk_counts_tasks_subtask_statuses_and_metadata_values(bool isAwait)
        {
            var emailService = Guid.NewGuid();
            await AddHelpdeskTasksAsync(emailService);

            await _services.Service<ITaskStatisticsItHelpdeskService>().JobInsertDataTaskStatisticsItHelpdesk(_applicationId, 2025, isAwait);

            var query = new TaskStatisticsQueryModel { CurrentPage = 1, PageSize = 10, Year = 2025 };
            var overall = await _services.Service<ITaskStatisticsService>().GetAllTaskStatistics(_applicationId, query);
            // This job leaves the subtask out of the task count, so only Email and Printer count,
            // both with priority 2.
            Assert.Equal(2, Assert.Single(overall.Content).NumberTasks);
            var byPriority = await _services.Service<ITaskStatisticsService>().GetAllTaskStatisticsByPriority(_applicationId, query);
            Assert.Equal((2, 2), (Assert.Single(byPriority.Content).Priority, byPriority.Content.First().NumberTasks));
            var statusByProject = await _services.Service<ITaskStatisticsService>().GetAllTaskStatusStatisticsByProject(_applicationId, query);
            // The status report holds one row, status 2 with a count of 1, a status only the
            // subtask has; the other two tasks' statuses 1 and 0 do not appear.
            Assert.Equal((2, 1), (Assert.Single(statusByProject.Content).Status, statusByProject.Content.First().NumberTasks));

            // A value that is a Guid is kept; other text becomes the Guid generated from it.
            query.Sort = "ServiceValueTexts";
            var byService = await _services.Service<ITaskStatisticsItHelpdeskService>().GetAllTaskStatisticsItHelpdeskByService(_applicationId, query);
            // Printer counts 1 here because the subtask is excluded; sorting by text puts "Email"
            // before "Máy in".
            Assert.Equal(new[] { (emailService, "Email", 1), ("Printer".GenerateGuidFromString(), "Máy in", 1) },
                byService.Content.Select(x => (x.ServiceValues, x.ServiceValueTexts, x.NumberTasks)));
            query.Sort = null;
            var byType = await _services.Service<ITaskStatisticsItHelpdeskService>().GetAllTaskStatisticsItHelpdeskByType(_applicationId, query);
            Assert.Equal(("Incident".GenerateGuidFromString(), "Sự cố", 1), (Assert.Single(byType.Content).TypeValues, byType.Content.First().TypeValueTexts, byType.Content.First().NumberTasks));
        }

        [Fact]
        public async Task SelectDataTaskStatisticsByMetadataField_counts_every_task_type_per_value()
        {
            var emailService = Guid.NewGuid();
            await AddHelpdeskTasksAsync(emailService);

            // Unlike the helpdesk report, this query keeps the raw value strings and counts the
            // subtask, so Printer has 2.
            var rows = await _services.Service<ITaskStatisticsService>()
                .SelectDataTaskStatisticsByMetadataField<EtlTaskStatisticsByMetadataModel>(_applicationId, 2025, "Service");

            Assert.Equal(new[] { (emailService.ToString(), "Email", 1), ("Printer", "Máy in", 2) },
                rows.OrderBy(x => x.MetadataFieldValueTexts).Select(x => (x.MetadataFieldValues, x.MetadataFieldValueTexts, x.NumberTasks)));
        }

        [Fact]
        public async Task Reports_filter_by_year_month_project_status_and_assignee_and_page_in_order()
        {
            // Alpha has January tasks for A and B (status 3) and a February task for B (status 0).
            // Beta has January tasks for C (status 3) and A (status 4). Old has one 2024 task for
            // A, which is why the job runs for both years.
            var alpha = await _services.AddProjectAsync(_applicationId, "Alpha",
                NewTask(1, status: 3, assignee: "[\"A\"]"), NewTask(1, status: 3, assignee: "[\"B\"]"), NewTask(2, status: 0, assignee: "[\"B\"]"));
            await _services.AddProjectAsync(_applicationId, "Beta", NewTask(1, status: 3, assignee: "[\"C\"]"), NewTask(1, status: 4, assignee: "[\"A\"]"));
            await _services.AddProjectAsync(_applicationId, "Old", NewTask(1, status: 3, assignee: "[\"A\"]", year: 2024));
            await _services.Service<ITaskStatisticsService>().JobInsertDataTaskStatistics(_applicationId, 2025);
            await _services.Service<ITaskStatisticsService>().JobInsertDataTaskStatistics(_applicationId, 2024);

            // January 2025 with COMPLETED matches status 3, giving one row per project: Alpha 2
            // and Beta 1.
            var byStatus = await _services.Service<IEtlTaskStatisticsByStatusService>().GetAllTaskStatisticsByStatus(_applicationId,
                new TaskStatisticsByStatusQueryModel { CurrentPage = 1, PageSize = 10, Year = 2025, Month = 1, StatusObj = new List<PmStatusEnums> { PmStatusEnums.COMPLETED } });
            Assert.Equal(new[] { 2, 1 }, byStatus.Content.Select(x => x.NumberTasks).OrderDescending());
            Assert.All(byStatus.Content, x => Assert.Equal((2025, 1, 3), (x.Year, x.Month, x.Status)));

            // The project filter drops Beta's task for A, leaving A January, B January and B
            // February in Alpha.
            var byAssignee = await _services.Service<IEtlTaskStatisticsByAssigneeService>().GetAllTaskStatisticsByAssignee(_applicationId,
                new TaskStatisticsByAssigneeQueryModel { CurrentPage = 1, PageSize = 10, Year = 2025, AssigneeObj = new List<string> { "A", "B" }, ProjectIds = new List<string> { alpha.ToString() } });
            // Without a sort, the by-assignee report is ordered by unit.
            Assert.Equal(new[] { "A:1:1", "B:1:1", "B:2:1" }, byAssignee.Content.Select(x => $"{x.AssigneeUnit}:{x.Month}:{x.NumberTasks}").OrderBy(x => x).ToArray());
            Assert.Equal(new[] { "A", "B", "B" }, byAssignee.Content.Select(x => x.AssigneeUnit));

            // The six rows in order are 2024 Old A, 2025 Beta C, Alpha B month 1, Alpha B month 2,
            // Alpha A and Beta A, so page two of size two holds the two Alpha B rows.
            var page = await _services.Service<IEtlTaskStatisticsByAssigneeService>().GetAllTaskStatisticsByAssignee(_applicationId,
                new TaskStatisticsByAssigneeQueryModel { CurrentPage = 2, PageSize = 2, Sort = "Year, AssigneeUnit desc, ProjectName, Month" });
            // TotalRecords counts all six rows, not just the page.
            Assert.Equal(6, page.TotalRecords);
            Assert.Equal(new[] { "2025:B:Alpha:1", "2025:B:Alpha:2" }, page.Content.Select(x => $"{x.Year}:{x.AssigneeUnit}:{x.ProjectName}:{x.Month}"));
        }

        [Fact]
        public async Task Rebuilding_a_year_replaces_its_rows_and_leaves_other_years_and_applications()
        {
            var otherApplicationId = Guid.NewGuid();
            await _services.AddProjectAsync(_applicationId, "Alpha", NewTask(1), NewTask(1), NewTask(1, year: 2024));
            await _services.AddProjectAsync(otherApplicationId, "Other", NewTask(1));
            // Running 2025 twice must not duplicate rows, and the runs for 2024 and for the other
            // application must not touch each other's rows.
            foreach (var (applicationId, year) in new[] { (_applicationId, 2025), (_applicationId, 2024), (otherApplicationId, 2025), (_applicationId, 2025) })
            {
                await _services.Service<ITaskStatisticsService>().JobInsertDataTaskStatisticsInsight(applicationId, year);
            }
            // ExecuteDeleteAsync removes one 2025 task directly in the database, so the next
            // rebuild must drop the count from 2 to 1.
            await _services.Service<ProjectMngDbContext>().Tasks.Where(x => x.ApplicationId == _applicationId && x.CreatedDate.Year == 2025).Take(1).ExecuteDeleteAsync();
            await _services.Service<ITaskStatisticsService>().JobInsertDataTaskStatisticsInsight(_applicationId, 2025);

            var db = _services.Service<ProjectReportDbContext>();
            // One row per year, with 2025 now at 1, shows the rebuild replaced its rows rather
            // than adding to them.
            Assert.Equal(new[] { (2024, 1), (2025, 1) }, await db.EtlTaskStatistics.Where(x => x.ApplicationId == _applicationId)
                .OrderBy(x => x.Year).Select(x => ValueTuple.Create(x.Year, x.NumberTasks)).ToArrayAsync());
            Assert.Equal(2, await db.EtlTaskStatisticsByStatus.CountAsync(x => x.ApplicationId == _applicationId));
            Assert.Equal(1, await db.EtlTaskStatisticsByPriority.CountAsync(x => x.ApplicationId == otherApplicationId));
        }

        [Theory]
        [InlineData(true, true, true, "per-application")]
        [InlineData(true, false, true, "default")]
        [InlineData(false, true, true, "default")]
        [InlineData(true, true, false, "section")]
        public async Task Report_connection_is_the_application_setting_else_the_default_else_the_section(bool header, bool perApplication, bool hasDefault, string expected)
        {
            // Each candidate string is tagged with an Application Name, so the chosen one can be
            // read back from the context's connection string.
            string connection(string name) => $"{TestHost.ConnectionString};Application Name={name}";
            // A null value removes the key, including TestHost's own default entry when hasDefault
            // is false.
            var services = TestHost.Build(
                ($"Settings:{_applicationId}:ProjectReportDbSettings:ConnectionString", perApplication ? connection("per-application") : null),
                ("Settings:Default:ProjectReportDbSettings:ConnectionString", hasDefault ? connection("default") : null),
                ("ProjectReportDbSettings:ConnectionString", connection("section")));
            // A job without a request uses the container first; the request's own setting still holds after it.
            services.Service<ProjectReportDbContext>();
            using var scope = services.CreateScope();
            var context = new DefaultHttpContext();
            if (header)
            {
                context.Request.Headers["ApplicationId"] = _applicationId.ToString();
            }
            // The accessor gets the request before the report context is resolved from the same
            // scope.
            scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = context;

            var db = scope.ServiceProvider.GetRequiredService<ProjectReportDbContext>();

            // Without the header, the default wins even when a per-application setting exists.
            // With the header but no default, the section setting is used even though a
            // per-application setting exists.
            Assert.Equal(expected, new MySqlConnector.MySqlConnectionStringBuilder(db.Database.GetConnectionString()).ApplicationName);
            // Running a query shows the chosen connection string can actually reach the database.
            await db.EtlTaskStatistics.CountAsync(x => x.ApplicationId == _applicationId);
        }
    }
}
