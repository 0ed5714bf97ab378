/*
 * Shows an image under a title, lets the user confirm or cancel, and gives an awaiting caller
 * either the path of a saved JPEG copy or null. Callers await GetImageCropResultAsync, which spins
 * on a background thread until _eventFired becomes true. The confirm, cancel and other button
 * handlers, or the page disappearing, set that flag. Confirm reads the image's stream and writes
 * it to a new uniquely named file under the app data Images folder, storing the path in _result
 * before raising the flag.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace Priderel.Shared.Mobile.Framework.Popup.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageCropPopup : ContentPage
    {
        private const string JpgImageFormat = ".jpg";
        /// <summary>
        /// Volatile so the background loop rereads a flag written by UI handlers; nothing resets
        /// it, so one page instance yields one result.
        /// </summary>
        private volatile bool _eventFired;
        /// <summary>
        /// Saved file path, or null after cancel; meant to be read only once _eventFired is true.
        /// </summary>
        private string _result;

        public static readonly BindableProperty PageTitleProperty =
            BindableProperty.Create(
                nameof(PageTitle),
                typeof(string), 
                typeof(ImageCropPopup),
                string.Empty,
                BindingMode.OneWay);

        public string PageTitle
        {
            get => (string) GetValue(PageTitleProperty);
            set => SetValue(PageTitleProperty, value);
        }
        
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(
                nameof(Image),
                typeof(ImageSource), 
                typeof(ImageCropPopup),
                null,
                BindingMode.OneWay);

        public ImageSource Image
        {
            get => (ImageSource) GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public ImageCropPopup()
        {
            InitializeComponent();
        }

        public async Task<string> GetImageCropResultAsync()
        {
            // The loop exits as soon as any handler or OnDisappearing sets _eventFired.
            await Task.Run(() =>
            {
                do { } while (!_eventFired);
            }).ConfigureAwait(false);

            // Clears the bound image once a result is known.
            Image = null;

            return _result;
        }

        protected override void OnDisappearing()
        {
            // Only raises the flag and leaves _result untouched, so leaving without confirming
            // returns whatever was stored, null if nothing was.
            if (!_eventFired)
            {
                _eventFired = true;
            }
        }

        private void ImageEditorOnImageSaving(Stream stream)
        {
            var directory = Path.Combine(FileSystem.AppDataDirectory, "Images");
      
            Directory.CreateDirectory(directory);
            // A new Guid plus ".jpg" names the file, so every save creates a distinct file rather
            // than overwriting an earlier one.
            var destination = Path.Combine(directory, Guid.NewGuid() + JpgImageFormat);

            using (var fileStream = new FileStream(destination, FileMode.Create, FileAccess.Write))
            {
                // Rewind so the copy starts at the first byte, whatever position an earlier read left.
                if (stream.CanSeek)
                    stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(fileStream);
                fileStream.Flush();
                fileStream.Close();
            }
         
            // The path is stored before the flag is raised, so the waiter never returns before the
            // result is set after a save.
            _result = destination;
            _eventFired = true;
        }
        
        private async void ConfirmButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Disabling both buttons keeps a second tap from starting another save while the
                // stream is awaited.
                ConfirmButton.IsEnabled = false;
                CancelButton.IsEnabled = false;
                using var stream = await ((StreamImageSource)Image).Stream(CancellationToken.None);
                ImageEditorOnImageSaving(stream);
            }
            catch
            {
                // After a failure the buttons come back and the flag stays unset, so the caller
                // keeps waiting for another choice.
                CancelButton.IsEnabled = true;
                ConfirmButton.IsEnabled = true;
            }
        }
        
        private void CancelButton_OnClicked(object sender, EventArgs e)
        {
            _result = null;
            _eventFired = true;
        }

        private void SfButton_OnClicked(object sender, EventArgs e)
        {
            // Ends the wait with a null result, the same way cancel does.
            _result = null;
            _eventFired = true;
        }
    }
}
