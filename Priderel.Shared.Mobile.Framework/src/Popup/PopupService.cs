/*
 * Shows popups over the app and hands back what the user chose in them. Each Show method builds a
 * new popup page and fills it from its arguments, using resource-string defaults where button
 * texts are null. It pushes the page on the injected popup navigation, awaits the popup's own
 * result task, then removes the page through RemovePage and returns the result. The long-running
 * progress popup only gets pushed, and it stays until DismissLongRunningProgress clears the popup
 * stack. Image cropping uses the main page's modal navigation instead of the popup stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.Popup.Enums;
using Priderel.Shared.Mobile.Framework.Popup.Models;
using Priderel.Shared.Mobile.Framework.Popup.Views;
using Priderel.Shared.Mobile.Framework.Resources.Strings;
using Prism.Events;
using Mopups.Interfaces;
using Mopups.Pages;
using Microsoft.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;

namespace Priderel.Shared.Mobile.Framework.Popup
{
    /// <summary>
    /// Every call creates its own popup instance, so calls share nothing but the two injected
    /// services.
    /// </summary>
    public class PopupService : IPopupService
    {
        /// <summary>
        /// Used here only to hand to LongRunningProcessPopup.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Every popup except the image cropper is pushed and removed through this navigation, and
        /// RemovePage reads its PopupStack.
        /// </summary>
        private readonly IPopupNavigation _popupNavigation;

        public PopupService(IEventAggregator eventAggregator, IPopupNavigation popupNavigation)
        {
            _eventAggregator = eventAggregator;
            _popupNavigation = popupNavigation;
        }

        public async Task<List<object>> ShowPickerPopup(
            IEnumerable<object> sourceItems,
            IEnumerable<object> selectedItems = null,
            string title = null,
            string detailField = null,
            string confirmButtonText = null,
            string cancelButtonText = null,
            PickerMode mode = PickerMode.MultiSelect,
            string groupField = null,
            bool isAnimated = true)
        {
            // Runs before the AppResources defaults below are read, so those strings are looked up
            // after the sync.
            LanguageHelper.SyncCultureWithSettingInApp();
            // Null button texts fall back to resources: with confirmButtonText null, the confirm
            // button shows AppResources.Select. The mode defaults to MultiSelect.
            var picker = new PickerPopup
            {
                TitleText = title,
                CellDisplayText = detailField,
                GroupField = groupField,
                SourceItems = sourceItems,
                SelectedItems = selectedItems,
                ConfirmButtonText = confirmButtonText ?? AppResources.Select,
                CancelButtonText = cancelButtonText ?? AppResources.Cancel,
                Mode = mode
            };

            await _popupNavigation.PushAsync(picker, isAnimated);
            // The page stays on the stack while the user works with it, and this await completes
            // only when the popup's result task does. Removal follows after that.
            var result = await picker.GetMultiPickerResultAsync();
            await RemovePage(picker, isAnimated);
            return result;
        }

        /// <summary>
        /// Returns as soon as the popup is pushed without waiting for any user response, so the
        /// caller must later call DismissLongRunningProgress.
        /// </summary>
        public async Task ShowLongRunningProgress(string title)
        {
            var popup = new LongRunningProcessPopup(_eventAggregator)
            {
                Header = title
            };
            await _popupNavigation.PushAsync(popup, true);
        }

        public async Task DismissLongRunningProgress()
        {
            // PopAllAsync clears the entire popup stack, not just the progress popup, and does it
            // without animation. Any other popup open at that moment is closed too.
            await _popupNavigation.PopAllAsync(false);
        }

        public async Task ShowInformationPopup(
            string message,
            string confirmButtonText = null,
            bool isAnimated = true)
        {
            LanguageHelper.SyncCultureWithSettingInApp();
            var infoPopup = new InformationPopup
            {
                ConfirmButtonText = confirmButtonText ?? AppResources.Ok,
                MessageText = message
            };

            await _popupNavigation.PushAsync(infoPopup, isAnimated);
            // The response value is discarded; this call only waits until the user dismisses the
            // popup.
            await infoPopup.GetResponseAsync();
            await RemovePage(infoPopup, isAnimated);
        }

        public async Task ShowExtendedInformationPopup(
            string title,
            string message,
            string confirmButtonText = null, 
            bool isAnimated = true)
        {
            LanguageHelper.SyncCultureWithSettingInApp();
            var extendedInformationPopup = new ExtendedInformationPopup
            {
                ConfirmButtonText = confirmButtonText ?? AppResources.Ok,
                MessageText = message,
                MessageTitle = title
            };

            // Same push, await, remove order as ShowInformationPopup, with a title in addition to
            // the message.
            await _popupNavigation.PushAsync(extendedInformationPopup, isAnimated);
            await extendedInformationPopup.GetResponseAsync();
            await RemovePage(extendedInformationPopup, isAnimated);
        }

        public async Task<bool> ShowConfirmPopup(
            string message,
            string confirmButtonText = null,
            string cancelButtonText = null,
            bool isAnimated = true)
        {
            LanguageHelper.SyncCultureWithSettingInApp();
            var confirmPopup = new ConfirmPopup
            {
                ConfirmButtonText = confirmButtonText ?? AppResources.Yes,
                CancelButtonText = cancelButtonText ?? AppResources.No,
                MessageText = message
            };

            await _popupNavigation.PushAsync(confirmPopup, isAnimated);
            // The result is the popup's boolean response, which is returned after the page has
            // been removed.
            var result = await confirmPopup.GetResponseAsync();
            await RemovePage(confirmPopup, isAnimated);
            return result;
        }

        public async Task<bool> ShowExtendedConfirmPopup(
            string title,
            string message,
            string confirmButtonText = null,
            string cancelButtonText = null,
            bool isAnimated = true)
        {
            LanguageHelper.SyncCultureWithSettingInApp();
            var extendedConfirmPopup = new ExtendedConfirmPopup
            {
                TitleText = title,
                ConfirmButtonText = confirmButtonText ?? AppResources.Yes,
                CancelButtonText = cancelButtonText ?? AppResources.No,
                MessageText = message
            };

            // Same flow as ShowConfirmPopup, with a title added to the popup.
            await _popupNavigation.PushAsync(extendedConfirmPopup, isAnimated);
            var result = await extendedConfirmPopup.GetResponseAsync();
            await RemovePage(extendedConfirmPopup, isAnimated);
            return result;
        }

        public async Task<FilterItemModel> ShowFilterPopup(IEnumerable<FilterItemModel> filters,
            bool isAnimated = true)
        {
            // Unlike the message popups, no culture sync and no resource defaults happen here; the
            // filters pass straight through.
            var filterPopup = new FilterPopup
            {
                FilterItems = filters
            };

            await _popupNavigation.PushAsync(filterPopup, isAnimated);
            var result = await filterPopup.GetFilterResultAsync();
            await RemovePage(filterPopup, isAnimated);
            return result;
        }

        public async Task<string> ShowTextEditorPopup(
            string title,
            string sourceText,
            bool isAnimated = true,
            int? maxLength = null,
            bool userMustConfirmChanges = false)
        {
            // A null maxLength is handed on unchanged. MustConfirmChanges defaults to false here,
            // but ShowMultiEditPickerPopup defaults it to true.
            var textEditorPopup = new TextEditorPopup
            {
                TitleText = title,
                SourceText = sourceText,
                MaxLength = maxLength,
                MustConfirmChanges = userMustConfirmChanges
            };
            await _popupNavigation.PushAsync(textEditorPopup, isAnimated);
            var result = await textEditorPopup.GetTextEditorResultAsync();
            await RemovePage(textEditorPopup, isAnimated);
            return result;
        }

        public async Task<string> ShowEditablePickerPopup(
            IEnumerable<object> baseList,
            string title = null,
            string detailField = null,
            bool allowEdit = false,
            string sourceText = null,
            bool isAnimated = true)
        {
            // Without allowEdit the popup gets AllowEdit false, and sourceText may stay null.
            var editablePopup = new EditablePickerPopup
            {
                CellDisplayText = detailField,
                SourceItems = baseList,
                TitleText = title,
                AllowEdit = allowEdit,
                SourceText = sourceText
            };

            await _popupNavigation.PushAsync(editablePopup, isAnimated);
            var result = await editablePopup.GetEditablePickerResultAsync();
            await RemovePage(editablePopup, isAnimated);
            return result;
        }

        public async Task<EnumPickListItemModel> ShowEnumPickerPopup(
            IEnumerable<EnumPickListItemModel> baseList,
            string title = null,
            bool isAnimated = true)
        {
            // No culture sync or resource defaults; only the list and title are set.
            var enumPickerPopup = new EnumPickerPopup
            {
                SourceItems = baseList,
                TitleText = title
            };

            await _popupNavigation.PushAsync(enumPickerPopup, isAnimated);
            var result = await enumPickerPopup.GetEnumPickerResultAsync();
            await RemovePage(enumPickerPopup, isAnimated);
            return result;
        }

        public async Task<List<EditablePickerItemModel>> ShowMultiEditPickerPopup(
            IEnumerable<EditablePickerItemModel> baseList,
            IEnumerable<EditablePickerItemModel> selectionList,
            string title,
            string placeHolderText,
            bool isAnimated = true,
            string discardChangesText = null,
            bool isMultiSelect = true,
            bool userMustConfirmChanges = true)
        {
            // discardChangesText may stay null, as no default is applied here.
            var editPickerPopup = new EditableMultiPickerPopup
            {
                SourceItems = baseList,
                SelectedItems = selectionList,
                TitleText = title,
                EditPlaceHolder = placeHolderText,
                DiscardChangesText = discardChangesText,
                IsMultiSelect = isMultiSelect,
                MustConfirmChanges = userMustConfirmChanges
            };

            await _popupNavigation.PushAsync(editPickerPopup, isAnimated);
            var result = await editPickerPopup.GetEditableMultiPickerAsync();
            await RemovePage(editPickerPopup, isAnimated);
            return result;
        }

        /// <summary>
        /// Goes through Application.Current.MainPage modal navigation instead of the popup stack,
        /// so RemovePage is not used for this page.
        /// </summary>
        public async Task<string> GetCroppedImage(Stream source, string pageTitle)
        {
            var imageCropper = new ImageCropPopup
            {
                PageTitle = pageTitle,
                Image = ImageSource.FromStream(() => source)
            };
            // Pushed without animation.
            await Application.Current.MainPage.Navigation.PushModalAsync(imageCropper, false);

            var response = await imageCropper.GetImageCropResultAsync();
            // PopModalAsync pops whichever modal page is topmost, so this relies on the cropper
            // still being on top when the result arrives.
            await Application.Current.MainPage.Navigation.PopModalAsync();
            return response;
        }

        /// <summary>
        /// Removes a popup page only if it is still on PopupStack, then returns once the stack no
        /// longer holds it.
        /// </summary>
        private async Task RemovePage(PopupPage pageToPop, bool animated)
        {
            // When the page is already gone, for example after DismissLongRunningProgress cleared
            // the stack, the method does nothing and returns at once.
            if (_popupNavigation.PopupStack.Any(pages => pages == pageToPop))
            {
                await _popupNavigation.RemovePageAsync(pageToPop, animated);

                // A thread-pool task spins until PopupStack stops containing the page, so callers
                // resume only after removal is visible on the stack. ConfigureAwait(false) means
                // the rest of this method does not resume on the captured context.
                await Task.Run(() =>
                {
                    while (_popupNavigation.PopupStack.Contains(pageToPop))
                    {
                        // Wait until the page has been removed
                    }
                }).ConfigureAwait(false);
            }
        }
    }
}
