/*
 * Holds one assignee row of task statistics for a month, year, project and application. The
 * assignee list lives in AssigneeObj, and Assignee mirrors it as a JSON array string, so setting
 * either one changes what the other returns.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    public class EtlTaskStatisticsByAssigneeModel
    {
        public int Month { get; set; }
        /// <summary>
        /// Task Year
        /// </summary>
        public int Year { get; set; }
        public Guid ProjectId { get; set; }
        public string ProjectName { get; set; }
        /// <summary>
        /// Danh sách người xử lý
        /// </summary>
        public List<string> AssigneeObj { get; set; }

        /// <summary>
        /// Danh sách người xử lý
        /// </summary>
        public string Assignee
        {
            // Serializes the list on each read, so the list a, b becomes the text ["a","b"]. A
            // null list gives null, and an empty list gives "[]".
            get
            {
                if(AssigneeObj != null)
                {
                    return JsonConvert.SerializeObject(AssigneeObj);
                }
                return null;
            }
            // Blank or whitespace text clears the list. Text that is not a JSON array of strings
            // also leaves AssigneeObj null instead of throwing.
            set
            {
                if(string.IsNullOrWhiteSpace(value))
                {
                    AssigneeObj = null;
                    return;
                }
                try
                {
                    AssigneeObj = JsonConvert.DeserializeObject<List<string>>(value);
                }
                catch
                {
                    AssigneeObj = null;
                }

            }
        }
        /// <summary>
        /// Task Number by assignee
        /// </summary>
        public int NumberTasks { get; set; }
        public Guid ApplicationId { get; set; }
    }
}
