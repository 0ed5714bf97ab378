using BadgerNotes.Models.Tabs;
using Microsoft.Maui.Controls.Handlers.Compatibility;

namespace BadgerNotes.Handlers
{
    /// <summary>
    /// Placeholder handler with no behaviour.
    /// </summary>
    public class CustomTabbedPageHandler
    {
        public CustomTabbedPageHandler()
        {
        }
    }
}
