/*
 * Declares the dialogs that view models await through IBaseServiceContainer.PopupService;
 * BaseViewModel.InvokeAsync uses ShowInformationPopup for its managed error message. Every method
 * returns a task. Pickers and editors return the chosen value, confirm dialogs return a bool, and
 * most texts are optional with null defaults.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Priderel.Shared.Mobile.Framework.Popup.Enums;
using Priderel.Shared.Mobile.Framework.Popup.Models;

namespace Priderel.Shared.Mobile.Framework.Popup
{
    /// <summary>
    /// The app's dialogs. Each returned task completes when the user has answered.
    /// </summary>
    public interface IPopupService
    {
        /// <summary>
        /// Defaults to MultiSelect and returns a List&lt;object&gt; in both modes, so a
        /// single-select caller reads its one choice from the list.
        /// </summary>
        Task<List<object>> ShowPickerPopup(IEnumerable<object> sourceItems, IEnumerable<object> selectedItems = null, string title = null,
            string detailField = null, string confirmButtonText = null, string cancelButtonText = null,
            PickerMode mode = PickerMode.MultiSelect, string groupField = null, bool isAnimated = true);

        /// <summary>
        /// Paired with DismissLongRunningProgress. While it is open, the status line can be changed
        /// by publishing PopupBusyStatusChangeMessage.
        /// </summary>
        Task ShowLongRunningProgress(string title);

        Task DismissLongRunningProgress();

        Task ShowInformationPopup(string message, string confirmButtonText = null, bool use_markdown = false);

        Task ShowExtendedInformationPopup(string title, string message, string confirmButtonText = null, bool isAnimated = true);

        Task<bool> ShowConfirmPopup(string message, string confirmButtonText = null, string cancelButtonText = null, bool isAnimated = true);

        Task<bool> ShowExtendedConfirmPopup(string title, string message, string confirmButtonText = null, string cancelButtonText = null, bool isAnimated = true);

        Task<FilterItemModel> ShowFilterPopup(IEnumerable<FilterItemModel> filters, bool isAnimated = true);

        /// <summary>
        /// maxLength is nullable and defaults to null. userMustConfirmChanges defaults to false.
        /// </summary>
        Task<string> ShowTextEditorPopup(string title, string sourceText, bool isAnimated = true, int? maxLength = null, bool userMustConfirmChanges = false);

        Task<string> ShowEditablePickerPopup(IEnumerable<object> baseList, string title = null, string detailField = null, bool allowEdit = false,
            string sourceText = null, bool isAnimated = true);

        Task<EnumPickListItemModel> ShowEnumPickerPopup(IEnumerable<EnumPickListItemModel> baseList, string title = null, bool isAnimated = true);

        Task<List<EditablePickerItemModel>> ShowMultiEditPickerPopup(IEnumerable<EditablePickerItemModel> baseList, IEnumerable<EditablePickerItemModel> selectionList,
            string title, string placeHolderText, bool deActivatedByDefault = true, string discardChangesText = null, bool isMultiSelect = true,
            bool userMustConfirmChanges = true);

        /// <summary>
        /// Takes the image as a stream and returns a string.
        /// </summary>
        Task<string> GetCroppedImage(Stream source, string pageTitle);
    }
}
