/*
 * Display text for an event type: a caption, a description, and a URL with its link text.
 * TimelineModel stores these keyed both by enum value and by string.
 */
namespace Priderel.PatientPortal.ServiceModels.Timeline
{
    public class TimelineEventTypeMetadata
    {
        public string Caption { get; set; }
        public string Description { get; set; }

        public string URLLinkText { get; set; }
        public string URL { get; set; }

        public TimelineEventTypeMetadata() { }

        public TimelineEventTypeMetadata(string caption, string description, string urlLinkText, string url)
        {
            this.Caption = caption;
            this.Description = description;
            this.URLLinkText = urlLinkText;
            this.URL = url;
        }


    }
}
