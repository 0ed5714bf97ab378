/*
 * XAML markup extension that turns its Source string into an image loaded from an embedded
 * resource in the assembly that holds this class.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BadgerNotes.MarkupExtensions
{
    /// <summary>
    /// Lets Source be given as the extension's unnamed content value in XAML.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        
        public string? Source { get; set; }

        public object? ProvideValue(IServiceProvider serviceProvider)
        {
            // With no Source there is no image source, so XAML receives null.
            if (Source == null)
            {
                return null;
            }

            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
