namespace DPSecureApp.Pages.VideoAnalytics
{
    /// <summary>
    /// The player's current position, split into the parts the players show (mm:ss).
    /// </summary>
    public class PlayingTimeSpan
    {
        public int Milliseconds { get; set; }
        public int Seconds { get; set; }
        public int Minutes { get; set; }
        public int Hours { get; set; }
    }
}
