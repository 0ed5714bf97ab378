/*
 * Declares an empty handler class with only a parameterless constructor and no behaviour.
 */
namespace BadgerNotes.Handlers
{
    public class CustomTabbedPageHandler
    {
        public CustomTabbedPageHandler()
        {
        }
    }
}
