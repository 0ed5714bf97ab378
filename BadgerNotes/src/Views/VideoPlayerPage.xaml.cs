/*
 * Content page that disconnects the custom video view's platform handler when the page unloads.
 */
using System;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Views
{
    public partial class VideoPlayerPage : ContentPage
    {
        public VideoPlayerPage()
        {
            InitializeComponent();
        }

        internal void OnContentPageUnloaded(object sender, EventArgs e)
        {
            // The null-conditional call does nothing when the view has no handler attached.
            customVideoView.Handler?.DisconnectHandler();
        }
    }
}
