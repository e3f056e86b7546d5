/*
 * A success flag and message text describing an action's outcome.
 */
namespace CalbeLia.Models
{
    public class ActionResultModel
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}
