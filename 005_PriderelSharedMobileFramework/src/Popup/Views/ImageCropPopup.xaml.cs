using System;
using System.IO;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Priderel.Shared.Mobile.Framework.Popup.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageCropPopup : ContentPage
    {
        private const string JpgImageFormat = ".jpg";
        private volatile bool _eventFired;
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
            
            ImageEditor.ImageLoaded += ImageEditorOnImageLoaded;
            ImageEditor.ImageSaving += ImageEditorOnImageSaving;
        }

        /// <summary>
        /// Returns the saved JPEG path, or null when the user cancels, goes back or closes the
        /// page.
        /// </summary>
        public async Task<string> GetImageCropResultAsync()
        {
            await Task.Run(() =>
            {
                // Returns once a save, Cancel, Back or the page disappearing sets the flag.
                do { } while (!_eventFired);
            }).ConfigureAwait(false);

            ImageEditor.ImageLoaded -= ImageEditorOnImageLoaded;
            ImageEditor.ImageSaving -= ImageEditorOnImageSaving;
            Image = null;

            return _result;
        }

        protected override void OnDisappearing()
        {
            if (!_eventFired)
            {
                _eventFired = true;
            }
        }

        private void ImageEditorOnImageSaving(object sender, ImageSavingEventArgs args)
        {
            var directory = Path.Combine(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), 
                "..",
                "Library"),
                "Images");
      
            Directory.CreateDirectory(directory);
            // A new GUID name per save keeps earlier crops from being overwritten.
            var destination = Path.Combine(directory, Guid.NewGuid() + JpgImageFormat);

            using (var fileStream = new FileStream(destination, FileMode.Create, FileAccess.Write))
            {
                // Rewind so the copy starts at the first byte, whatever position the editor left.
                args.Stream.Seek(0, SeekOrigin.Begin);
                args.Stream.CopyTo(fileStream);
                fileStream.Flush();
                fileStream.Close();
            }
         
            _result = destination;
            // Cancelling stops the editor's own save; the cropped picture is kept only in the file
            // written above.
            args.Cancel = true;
            // Set last, so the waiting task sees _result already assigned when it reads the flag.
            _eventFired = true;
        }
        
        private void ImageEditorOnImageLoaded(object sender, ImageLoadedEventArgs args)
        {
            ImageEditor.ToggleCropping(new Rectangle(20d, 20d, 50d, 50d));
        }
        
        private void ConfirmButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Disabled so a second confirm or a cancel can't interleave; re-enabled only if
                // cropping or saving throws.
                ConfirmButton.IsEnabled = false;
                CancelButton.IsEnabled = false;
                // Crop before Save so the saved stream holds only the cropped area.
                ImageEditor.Crop();
                ImageEditor.Save(JpgImageFormat);
            }
            catch
            {
                CancelButton.IsEnabled = true;
                ConfirmButton.IsEnabled = true;
            }
        }
        
        private void CancelButton_OnClicked(object sender, EventArgs e)
        {
            _result = null;
            _eventFired = true;
        }

        /// <summary>
        /// Back is handled the same as Cancel.
        /// </summary>
        private void SfButton_OnClicked(object sender, EventArgs e)
        {
            _result = null;
            _eventFired = true;
        }
    }
}
