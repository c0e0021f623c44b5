/*
 * Checks that the task-statistics export service fills an Excel template from the statistics
 * tables. ExportAsync seeds three tasks for a fresh application, rebuilds the 2025 statistics and
 * runs eight exports at once. It then checks that no "*_virtual.xlsx" file is left beside the
 * template and that the first data row is styled correctly, and returns the workbook so each test
 * can check its title, rows and total line.
 */
using ClosedXML.Excel;
using GALREVAN.ProjectManagement.Entities.Models;
using GALREVAN.ProjectManagement.ExtendBusiness.Statistics;
using Microsoft.AspNetCore.Hosting;
using Xunit;

namespace GALREVAN.IntegratedProjectManagement.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own host and
        /// application id.
        /// </summary>
        private readonly IServiceProvider _services = TestHost.Build();
        private readonly Guid _applicationId = Guid.NewGuid();

        private async Task<IXLWorkbook> ExportAsync(Func<ITaskStatisticsExportService, Task<MemoryStream>> export)
        {
            // Tổ 1 has two February tasks with status 3 and Tổ 2 has one March task with status 9,
            // so both reports expect a row of 2 and a row of 1.
            await _services.AddProjectAsync(_applicationId, "Alpha",
                new ProjectTask { CreatedDate = new DateTime(2025, 2, 1), Status = 3, Assignee = "[\"Tổ 1\"]" },
                new ProjectTask { CreatedDate = new DateTime(2025, 2, 1), Status = 3, Assignee = "[\"Tổ 1\"]" },
                new ProjectTask { CreatedDate = new DateTime(2025, 3, 1), Status = 9, Assignee = "[\"Tổ 2\"]" });
            // The exports read only the statistics tables, so the job must fill them first.
            await _services.Service<ITaskStatisticsService>().JobInsertDataTaskStatistics(_applicationId, 2025);

            // Eight requests export at once; each must work on its own copy of the template.
            var streams = await Task.WhenAll(Enumerable.Range(0, 8).Select(_ => Task.Run(() => export(_services.Service<ITaskStatisticsExportService>()))));
            // Every concurrent export has to return a stream, but only the first one is inspected.
            Assert.All(streams, Assert.NotNull);
            using var stream = streams[0];

            Assert.Empty(Directory.GetFiles(Path.Combine(_services.Service<IWebHostEnvironment>().WebRootPath, "TemplateFile"), "*_virtual.xlsx"));
            // ToArray copies the whole buffer whatever the stream's position, so the workbook is
            // read from the start.
            var workbook = new XLWorkbook(new MemoryStream(stream.ToArray()));
            Assert.Equal("Evaluation Warning", workbook.Worksheets.Last().Name);
            var row = workbook.Worksheet(1).Range("A2:C2");
            // All three cells of the first data row must share thin left and bottom borders and
            // Times New Roman 12.
            Assert.All(row.Cells(), cell => Assert.Equal((XLBorderStyleValues.Thin, XLBorderStyleValues.Thin, "Times New Roman", 12.0),
                (cell.Style.Border.LeftBorder, cell.Style.Border.BottomBorder, cell.Style.Font.FontName, cell.Style.Font.FontSize)));
            // The count column is right-aligned and the text column is not.
            Assert.Equal(XLAlignmentHorizontalValues.Right, workbook.Worksheet(1).Cell("C2").Style.Alignment.Horizontal);
            Assert.NotEqual(XLAlignmentHorizontalValues.Right, workbook.Worksheet(1).Cell("B2").Style.Alignment.Horizontal);
            return workbook;
        }

        [Fact]
        public async Task GetAllTaskStatisticsByAssignee_fills_the_template_with_a_row_per_unit_and_the_total()
        {
            var sheet = (await ExportAsync(x => x.GetAllTaskStatisticsByAssignee(_applicationId,
                new TaskStatisticsByAssigneeQueryModel { CurrentPage = 1, PageSize = 10, Year = 2025 }))).Worksheet(1);

            Assert.Equal("THỐNG KÊ CÔNG VIỆC THEO TỔ TRƯỞNG NĂM 2025", sheet.Cell("A1").GetString());
            Assert.Equal(("Alpha", "Tổ 1", 2.0), (sheet.Cell("A2").GetString(), sheet.Cell("B2").GetString(), sheet.Cell("C2").GetDouble()));
            Assert.Equal(("Alpha", "Tổ 2", 1.0), (sheet.Cell("A3").GetString(), sheet.Cell("B3").GetString(), sheet.Cell("C3").GetDouble()));
            // Two data rows give a record total of 2, written in C6.
            Assert.Equal("Tổng số bản ghi: 2", sheet.Cell("C6").GetString());
        }

        [Fact]
        public async Task GetAllTaskStatisticsByStatus_labels_statuses_in_Vietnamese_and_an_unknown_one_as_such()
        {
            var sheet = (await ExportAsync(x => x.GetAllTaskStatisticsByStatus(_applicationId,
                new TaskStatisticsByStatusQueryModel { CurrentPage = 1, PageSize = 10, Year = 2025, Sort = "Month" }))).Worksheet(1);

            Assert.Equal("THỐNG KÊ CÔNG VIỆC THEO TRẠNG THÁI NĂM 2025", sheet.Cell("A1").GetString());
            Assert.Equal(("Alpha", "Hoàn thành", 2.0), (sheet.Cell("A2").GetString(), sheet.Cell("B2").GetString(), sheet.Cell("C2").GetDouble()));
            // Status 9 has no label, so it falls back to this text, while status 3 is shown as
            // "Hoàn thành".
            Assert.Equal("Không xác định", sheet.Cell("B3").GetString());
            Assert.Equal("Tổng số bản ghi: 2", sheet.Cell("C6").GetString());
        }
    }
}
