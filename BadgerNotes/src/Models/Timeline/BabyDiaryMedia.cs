using BadgerNotes.Enums;
using Prism.Mvvm;

namespace BadgerNotes.Models.Timeline;

/// <summary>
/// One picture or video of a baby diary entry. A video is shown by its thumbnail image, so ImageId
/// is set for both kinds; Source is the loaded picture.
/// </summary>
public class BabyDiaryMedia : BindableBase
{
    private ImageSource _source;
    private bool _isLoading;

    public BabyDiaryMedia(BabyDiaryMediaType type, Guid imageId, string altText)
    {
        Type = type;
        ImageId = imageId;
        AltText = altText;
    }

    public BabyDiaryMedia(BabyDiaryMediaType type, Guid imageId, Guid videoId, DateTime videoTimeStamp, string altText) : this(type, imageId, altText)
    {
        VideoId = videoId;
        VideoTimeStamp = videoTimeStamp;
    }

    public BabyDiaryMediaType Type { get; }

    public Guid ImageId { get; }

    public Guid? VideoId { get; }

    public DateTime? VideoTimeStamp { get; }

    public string AltText { get; }

    public ImageSource Source
    {
        get => _source;
        set => SetProperty(ref _source, value);
    }

    /// <summary>
    /// True while the picture is being fetched.
    /// </summary>
    public bool IsLoading
    {
        get => _isLoading;
        set => SetProperty(ref _isLoading, value);
    }
}
