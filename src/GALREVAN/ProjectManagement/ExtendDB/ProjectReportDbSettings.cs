namespace GALREVAN.ProjectManagement.ExtendDB
{
    /// <summary>
    /// Connection to the report database that holds the statistics tables.
    /// </summary>
    public class ProjectReportDbSettings
    {
        public string ConnectionString { get; set; }
    }
}
