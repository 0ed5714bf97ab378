using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;

namespace Priderel.Shared.Mobile.Framework.Helpers
{
    public static class EntryHelpers
    {
        /// <summary>
        /// Focuses the view once the work already queued for its appearing has run.
        /// </summary>
        public static Task<bool> SetFocusOnViewAppearing(VisualElement view) => view.Dispatcher.DispatchAsync(view.Focus);

        /// <summary>
        /// Leaves only the digits of the text in the entry; digits-only text is left as it is.
        /// </summary>
        public static void RemoveNonNumericCharacters(Entry entry, string text)
        {
            var digits = new string((text ?? string.Empty).Where(char.IsDigit).ToArray());
            if (digits != text)
                entry.Text = digits;
        }
    }
}
