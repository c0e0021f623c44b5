/*
 * Builds Excel reports with Spire.Xls from paged task statistics, one report by assignee unit and
 * one by status. Each export copies a template from the web root's TemplateFile folder to a
 * uniquely named working file and loads that copy. It writes a title and one row per record, then
 * saves the workbook to a MemoryStream and deletes the working file. Project names come from the
 * project repository, which is queried only when there is data. Any exception while filling the
 * sheet deletes the working file and returns null instead of a stream.
 */
using Dapper;

using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using GALREVAN.Framework.Common;
using GALREVAN.ProjectManagement.Business;
using GALREVAN.ProjectManagement.Entities;
using GALREVAN.ProjectManagement.Entities.Enums;
using GALREVAN.ProjectManagement.ExtendEntities;

using Spire.Xls;

using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public class TaskStatisticsExportService : ITaskStatisticsExportService
    {
        private readonly IProjectRepository _projectRepository;
        private readonly IEtlTaskStatisticsByAssigneeService _etlTaskStatisticsByAssigneeService;
        private readonly IEtlTaskStatisticsByStatusService _etlTaskStatisticsByStatusService;
        private readonly IWebHostEnvironment _environment;

        public TaskStatisticsExportService(
            IProjectRepository projectRepository,
            IEtlTaskStatisticsByAssigneeService etlTaskStatisticsByAssigneeService,
            IEtlTaskStatisticsByStatusService etlTaskStatisticsByStatusService,
            IWebHostEnvironment environment)
        {
            _projectRepository = projectRepository;
            _etlTaskStatisticsByAssigneeService = etlTaskStatisticsByAssigneeService;
            _etlTaskStatisticsByStatusService = etlTaskStatisticsByStatusService;
            _environment = environment;
        }

        public virtual async Task<MemoryStream> GetAllTaskStatisticsByAssignee(Guid applicationId, TaskStatisticsByAssigneeQueryModel queryModel)
        {
            // Only the page chosen by the query model is exported, not every stored row.
            var res = await _etlTaskStatisticsByAssigneeService.GetAllTaskStatisticsByAssignee(applicationId, queryModel);
            var listData = res.Content.ToList();

            string webRootPath = _environment.WebRootPath;
            MemoryStream memoryStream = new MemoryStream();
            // The template is copied to a working file of this export's own and that copy is loaded,
            // so the template itself is never modified.
            string templateFile = Path.Combine(webRootPath, "TemplateFile", "1.Template_thong_ke_cong_viec_theo_to_truong.xlsx");
            string workingFile = Path.Combine(webRootPath, "TemplateFile", $"1.Template_thong_ke_cong_viec_theo_to_truong_{Guid.NewGuid()}_virtual.xlsx");
            // A GUID in the working file's name keeps concurrent exports from sharing or
            // overwriting one copy. The copy sits outside the try, so an error here is not caught
            // below.
            File.Copy(templateFile, workingFile, true);
            Workbook workbook = new Workbook();
            try
            {
                workbook.LoadFromFile(workingFile);
                Worksheet sheet = workbook.Worksheets[0];
                var tableRow = CreateStyleTableRow(workbook);

                // Row 1 holds the title with the year, so data starts at row 2.
                sheet.Range["A1"].Text = $"THỐNG KÊ CÔNG VIỆC THEO TỔ TRƯỞNG NĂM {queryModel.Year}";

                if (listData != null && listData.Count() > 0)
                {
                    var listProject = await _projectRepository.ListAllAsync(applicationId);
                    // Record i goes to row i + 2; for example the first record fills A2 to C2 and
                    // the fifth fills A6 to C6.
                    for (int i = 0; i < listData.Count(); i++)
                    {
                        // A project id with no match in the list leaves the name cell empty rather
                        // than failing.
                        sheet.Range[$"A{i + 2}"].Text = listProject?.FirstOrDefault(x => x.Id == listData[i].ProjectId)?.Name;
                        sheet.Range[$"A{i + 2}"].Style = tableRow;

                        // A blank assignee unit leaves column B empty, but the cell still gets the
                        // bordered style so the table stays unbroken.
                        if (!string.IsNullOrWhiteSpace(listData[i].AssigneeUnit))
                        {
                            sheet.Range[$"B{i + 2}"].Text = listData[i].AssigneeUnit;
                        }
                        sheet.Range[$"B{i + 2}"].Style = tableRow;

                        sheet.Range[$"C{i + 2}"].NumberValue = listData[i].NumberTasks;
                        sheet.Range[$"C{i + 2}"].Style = tableRow;
                        sheet.Range[$"C{i + 2}"].Style.HorizontalAlignment = HorizontalAlignType.Right;
                    }
                }

                // The total line sits two rows below the last row a full result would fill. For
                // example, 10 total records put it in C14.
                sheet.Range[$"C{res.TotalRecords + 4}"].Text = "Tổng số bản ghi: " + res.TotalRecords;
            }
            catch (Exception)
            {
                // Disposing the workbook and deleting the copy here keeps failed exports from
                // leaving working files behind.
                workbook.Dispose();
                File.Delete(workingFile);
                return null;
            }

            // Saving happens after the try, so a failure while saving is not turned into a null
            // result.
            workbook.SaveToStream(memoryStream);

            workbook.Dispose();
            File.Delete(workingFile);

            return memoryStream;
        }

        /// <summary>
        /// Follows the same steps as the assignee export, but column B holds a status label instead
        /// of the assignee unit.
        /// </summary>
        public virtual async Task<MemoryStream> GetAllTaskStatisticsByStatus(Guid applicationId, TaskStatisticsByStatusQueryModel queryModel)
        {
            var res = await _etlTaskStatisticsByStatusService.GetAllTaskStatisticsByStatus(applicationId, queryModel);
            var listData = res.Content.ToList();

            string webRootPath = _environment.WebRootPath;
            MemoryStream memoryStream = new MemoryStream();
            string templateFile = Path.Combine(webRootPath, "TemplateFile", "3.Template_thong_ke_cong_viec_theo_trang_thai.xlsx");
            string workingFile = Path.Combine(webRootPath, "TemplateFile", $"3.Template_thong_ke_cong_viec_theo_trang_thai_{Guid.NewGuid()}_virtual.xlsx");
            File.Copy(templateFile, workingFile, true);
            Workbook workbook = new Workbook();
            try
            {
                workbook.LoadFromFile(workingFile);
                Worksheet sheet = workbook.Worksheets[0];
                var tableRow = CreateStyleTableRow(workbook);

                sheet.Range["A1"].Text = $"THỐNG KÊ CÔNG VIỆC THEO TRẠNG THÁI NĂM {queryModel.Year}";

                if (listData != null && listData.Count() > 0)
                {
                    var listProject = await _projectRepository.ListAllAsync(applicationId);
                    for (int i = 0; i < listData.Count(); i++)
                    {
                        sheet.Range[$"A{i + 2}"].Text = listProject?.FirstOrDefault(x => x.Id == listData[i].ProjectId)?.Name;
                        sheet.Range[$"A{i + 2}"].Style = tableRow;

                        // The stored status number is cast to PmStatusEnums. A number that matches
                        // none of the five listed values is exported as the default label.
                        sheet.Range[$"B{i + 2}"].Text = TranslateStatusToVietnamese((PmStatusEnums)listData[i].Status);
                        sheet.Range[$"B{i + 2}"].Style = tableRow;

                        sheet.Range[$"C{i + 2}"].NumberValue = listData[i].NumberTasks;
                        sheet.Range[$"C{i + 2}"].Style = tableRow;
                        sheet.Range[$"C{i + 2}"].Style.HorizontalAlignment = HorizontalAlignType.Right;
                    }
                }

                sheet.Range[$"C{res.TotalRecords + 4}"].Text = "Tổng số bản ghi: " + res.TotalRecords;
            }
            catch (Exception)
            {
                workbook.Dispose();
                File.Delete(workingFile);
                return null;
            }
            
            workbook.SaveToStream(memoryStream);

            workbook.Dispose();
            File.Delete(workingFile);

            return memoryStream;
        }

        /// <summary>
        /// Maps each of the five known statuses to its own label. Any other value, including an
        /// undefined cast number, returns the default label.
        /// </summary>
        private string TranslateStatusToVietnamese(PmStatusEnums statusObj)
        {
            switch (statusObj)
            {
                case PmStatusEnums.NOT_START:
                    return "Chưa thực hiện";
                case PmStatusEnums.ON_WORKING:
                    return "Đang thực hiện";
                case PmStatusEnums.PAUSED:
                    return "Tạm hoãn";
                case PmStatusEnums.COMPLETED:
                    return "Hoàn thành";
                case PmStatusEnums.CANCEL:
                    return "Hủy bỏ";
                default:
                    return "Không xác định";
            }
        }

        private CellStyle CreateStyleTableRow(Workbook workbook)
        {
            // The style is added to this workbook's own style collection under the name
            // "TableRow", so it is created once per export and shared by every data cell.
            CellStyle tableRow = workbook.Styles.Add("TableRow");
            tableRow.Borders[BordersLineType.EdgeLeft].LineStyle = LineStyleType.Thin;
            tableRow.Borders[BordersLineType.EdgeRight].LineStyle = LineStyleType.Thin;
            tableRow.Borders[BordersLineType.EdgeTop].LineStyle = LineStyleType.Thin;
            tableRow.Borders[BordersLineType.EdgeBottom].LineStyle = LineStyleType.Thin;
            tableRow.Font.FontName = "Times New Roman";
            tableRow.Font.Size = 12;
            // Wrapping text lets long project names or units grow the row height instead of being
            // cut off.
            tableRow.WrapText = true;
            return tableRow;
        }
    }
}
