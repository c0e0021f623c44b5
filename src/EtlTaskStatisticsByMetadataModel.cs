using GALREVAN.ProjectManagement.ExtendEntities;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    /// <summary>
    /// Row returned by the metadata statistics procedure; values and texts are kept as strings.
    /// </summary>
    public class EtlTaskStatisticsByMetadataModel : BaseTaskStatisticsEntity
    {        
        /// <summary>
        /// Metadata Field Value(s)
        /// </summary>
        public string MetadataFieldValueTexts { get; set; }
        /// <summary>
        /// Metadata Field Value(s)
        /// </summary>
        public string MetadataFieldValues { get; set; }
        /// <summary>
        /// Task Number by Metadata
        /// </summary>
        public int NumberTasks { get; set; }
    }
}
