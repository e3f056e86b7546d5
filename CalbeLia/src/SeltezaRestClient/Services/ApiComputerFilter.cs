/*
 * Options for listing computers: status, search text, sort order and customer code.
 * ComputerTrafficLightStatus also labels each computer, and the converters give All the gray
 * colour and the generic computer icon.
 */
namespace SeltezaRestClient.Services
{
    public enum ComputerTrafficLightStatus
    {
        All,
        Protected,
        UnProtected,
        Attention
    }

    public enum ComputerOrderBy
    {
        Name,
        LastBackupDateTime
    }

    public class SortOrder<T>
    {
        public T OrderBy { get; set; }
        public bool IsAscending { get; set; }
    }

    public class ApiComputerFilter
    {
        public ComputerTrafficLightStatus ComputerTrafficLightStatus { get; set; }
        public string SearchText { get; set; }
        public SortOrder<ComputerOrderBy> SortOrder { get; set; }
        public string CustomerCode { get; set; }
    }
}
