/*
 * Holds an integer start and end for a selected range.
 */
namespace DPSecureApp.Pages.VideoAnalytics
{
    public class SelectRange   
    {
        public int Start { get; set; }
        public int End { get; set; }
    }
}
