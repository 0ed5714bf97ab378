/*
 * Plays an HLS video stream for a CustomVideoView through ExoPlayer. A single PlayerView is
 * created with the renderer and added to the view once. Each time the stream URL or the token
 * changes and both are set, any current player is stopped and released, and a new player is built.
 * The URL is adjusted, an authorised HLS source is prepared, and playback starts automatically.
 * Dispose stops and releases the player and the view.
 */
using Android.Graphics;
using BadgerNotes.CustomControls;
using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.Source;
using Com.Google.Android.Exoplayer2.Source.Hls;
using Com.Google.Android.Exoplayer2.Upstream;
using Com.Google.Android.Exoplayer2.UI;
using Com.Google.Android.Exoplayer2.Util;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using MediaSource = Com.Google.Android.Exoplayer2.Source.MediaSource;

namespace BadgerNotes.Droid.Renderers
{
    public class CustomVideoViewRenderer : ViewRenderer
    {
        /// <summary>
        /// Created once and reused by every player built later, so it is added to the view's
        /// children only once.
        /// </summary>
        private readonly PlayerView _playerView;

        private SimpleExoPlayer _player;

        public CustomVideoViewRenderer() : base(Application.Context)
        {
            _playerView = new PlayerView(Application.Context);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var customVideoView = this.Element as CustomVideoView;
            // Changes to other properties are ignored. Nothing is rebuilt until both the URL and
            // the token are non-null.
            if (e.PropertyName == "VideoStreamUrl" || e.PropertyName == "Token")
            {
                if (customVideoView?.VideoStreamUrl != null && customVideoView.Token != null)
                {
                    // This must be read before the old player is replaced, because it decides
                    // whether the view still has to be added.
                    bool isFirstPlayer = _player == null;
                    _player?.Stop();
                    _player?.Release();
                    _player = new SimpleExoPlayer.Builder(Application.Context).Build();
                    _playerView.Player = _player;
                    _playerView.SetBackgroundColor(Color.Black);
                    if (isFirstPlayer)
                        customVideoView.Children.Add(_playerView);
                    string url = customVideoView.VideoStreamUrl;
                    // Only the first occurrence is changed. For example, "...(format=m3u8-aapl)"
                    // becomes "...(format=m3u8-aapl-v3)". A URL without the marker is used as it
                    // is.
                    string format = "format=m3u8-aapl";
                    if (url.Contains(format))
                    {
                        int formatEndIndex = url.IndexOf(format) + format.Length;
                        url = url.Insert(formatEndIndex, "-v3");
                    }

                    var httpDataSourceFactory = new DefaultHttpDataSourceFactory(Util.GetUserAgent(Application.Context, "BabyDiaryDroid"));
                    // The token is sent exactly as given in the Authorization header of every HTTP
                    // request made for the stream, including playlists and segments.
                    httpDataSourceFactory.DefaultRequestProperties.Set("Authorization", customVideoView.Token);
                    var mediaDataSourceFactory = new DefaultHlsDataSourceFactory(httpDataSourceFactory);
                    MediaSource mediaSource = new HlsMediaSource.Factory(mediaDataSourceFactory).CreateMediaSource(Android.Net.Uri.Parse($"{url}"));
                    _player.Prepare(mediaSource);
                    // Playback starts as soon as the player has buffered enough, without any user
                    // action.
                    _player.PlayWhenReady = true;
                }
            }

        }

        protected override void Dispose(bool disposing)
        {
            // The player is set to null after disposal so that a repeat call does not touch it
            // again.
            base.Dispose(disposing);
            _player?.Stop();
            _player?.Dispose();
            _player = null;
            _playerView?.Dispose();
        }
        
    }
}
