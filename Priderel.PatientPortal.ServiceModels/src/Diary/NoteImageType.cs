namespace Priderel.PatientPortal.ServiceModels.Diary
{
    /// <summary>
    /// This enum is not used, just included for backwards-compatibility.
    /// The final binary image file is written the moment the original upload is received.
    /// </summary>
    public enum NoteImageType
    {
        /// <summary>
        /// Numbers must stay fixed so existing stored values still match.
        /// </summary>
        Thumbnail = 0,
        FullSize = 1,
        LargeProfile = 2,
        BannerBackground = 3,
        MobileThumbnail = 4,
        MobileTimelineCroppedImage = 5,
        MobileTimelineCroppedImageTablet = 6,
        MobileFullSize = 7,
        MobileLargeProfile = 8,
        MobileBannerBackground = 9,
        LeafletThumbnail = 10,
        MobileWebViewMaxSize = 11,
        MediumThumbnail = 12,
        SmallThumbnail = 13,
        ExtraSmallThumbnail = 14,
        TimelineInitialUpload = 15,
        TimelineContentWeb = 16,
        VideoPlaceholder = 17,
        WelcomeReportLogo = 18,
        Watermarked = 19
    }
}
