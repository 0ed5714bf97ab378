/*
 * Plays an HLS video stream inside a MAUI view on Android using ExoPlayer. CreatePlatformView
 * builds one player and a player view, and wraps them in a coordinator layout. The player is kept
 * in a field that the static mappers reach through the handler. Whenever the stream URL or token
 * changes, playback is prepared with the current pair, but only once both are set.
 * DisconnectHandler stops and releases the player, the view and the layout.
 */
using Android.Util;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using BadgerNotes.CustomControls;
using BadgerNotes.Services.Core.Interfaces;
using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.Source;
using Com.Google.Android.Exoplayer2.Source.Hls;
using Com.Google.Android.Exoplayer2.UI;
using Com.Google.Android.Exoplayer2.Upstream;
using Com.Google.Android.Exoplayer2.Util;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Prism.Ioc;
using System.Collections.Generic;
using IMediaSource = Com.Google.Android.Exoplayer2.Source.IMediaSource;
using View = Android.Views.View;

namespace BadgerNotes.Handlers;

public class MauiVideoHandler : ViewHandler<CustomVideoView, CoordinatorLayout>
{
    /// <summary>
    /// Extends the base view mapper so that a change to either property runs its own map method.
    /// </summary>
    public static PropertyMapper<CustomVideoView, MauiVideoHandler> PropertyMapper =
        new(ViewMapper)
        {
            [nameof(CustomVideoView.VideoStreamUrl)] = MapVideoStreamUrl,
            [nameof(CustomVideoView.Token)] = MapToken
        };

    private readonly ILogService _logService;
    private IExoPlayer _player;
    private StyledPlayerView _playerView;

    public MauiVideoHandler()
        : base(PropertyMapper, null) =>
        _logService = ContainerLocator.Container.Resolve<ILogService>();

    protected override CoordinatorLayout CreatePlatformView()
    {
        VirtualView.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
        // StartStreamingVideo dereferences this player, so a stream can only start after the
        // platform view has been created.
        _player = new IExoPlayer.Builder(MauiContext.Context).Build();
        _playerView = new StyledPlayerView(MauiContext.Context);
        _playerView.Player = _player;
        _playerView.SetBackgroundColor(Colors.Black.ToAndroid());

        var coordinatorLayout = new CoordinatorLayout(MauiContext.Context);
        // A width and height of -1 mean MATCH_PARENT, so the layout fills its parent and centres
        // the player view.
        coordinatorLayout.LayoutParameters = new CoordinatorLayout.LayoutParams(-1, -1)
        {
            Gravity = (int)GravityFlags.Center
        };
        coordinatorLayout.AddView(_playerView);
        return coordinatorLayout;
    }

    protected override void DisconnectHandler(CoordinatorLayout platformView)
    {
        // Playback is halted before disposal, and the fields are cleared afterwards so the handler
        // keeps no released objects.
        _player.Stop();
        _player.Dispose();
        _player = null;

        _playerView.Dispose();
        _playerView = null;

        platformView.Dispose();
        base.DisconnectHandler(platformView);
    }

    public static void MapToken(MauiVideoHandler handler, CustomVideoView view)
    {
        // Both mappers share this guard, so nothing plays until URL and token are both non-null;
        // after that, a change to either restarts the stream with the current pair.
        if (view.VideoStreamUrl == null || view.Token == null)
            return;

        StartStreamingVideo(handler, view);
    }

    public static void MapVideoStreamUrl(MauiVideoHandler handler, CustomVideoView view)
    {
        if (view.VideoStreamUrl == null || view.Token == null)
            return;

        StartStreamingVideo(handler, view);
    }

    private static void StartStreamingVideo(MauiVideoHandler handler, CustomVideoView view)
    {
        var url = view.VideoStreamUrl;
        var findString = "format=m3u8-aapl";

        // Example: "a?format=m3u8-aapl&x=1" becomes "a?format=m3u8-aapl-v3&x=1"; only the first
        // match is extended.
        if (url.Contains("format=m3u8-aapl"))
        {
            var insertAt = url.IndexOf(findString) + findString.Length;
            url = url.Insert(insertAt, "-v3");
        }

        // Every HTTP request for the playlist and its segments sends the token unchanged as the
        // Authorization header, plus a user agent built from a fixed app name.
        var mediaSource = new HlsMediaSource.Factory(
                new DefaultHlsDataSourceFactory(
                    new DefaultHttpDataSource.Factory()
                        .SetUserAgent(Util.GetUserAgent(handler.Context, "BabyDiaryDroid"))
                        .SetDefaultRequestProperties(new Dictionary<string, string>
                        {
                            {"Authorization", view.Token}
                        })
                )
            )
            .CreateMediaSource(MediaItem.FromUri(url));
        // Setting PlayWhenReady makes playback begin as soon as the prepared source has buffered
        // enough.
        handler._player.Prepare(mediaSource);
        handler._player.PlayWhenReady = true;
    }
}
