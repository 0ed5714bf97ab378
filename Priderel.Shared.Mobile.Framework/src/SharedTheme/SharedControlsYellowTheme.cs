/*
 * Builds a resource dictionary holding a merged SharedControlsSharedColors plus its own
 * PopupScrollViewBackgroundColor.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Priderel.Shared.Mobile.Framework.SharedTheme
{
    [XamlFilePath ("SharedTheme/SharedControlsYellowTheme.xaml")]
    public class SharedControlsYellowTheme : ResourceDictionary
    {
        public SharedControlsYellowTheme ()
        {
            InitializeComponent();
        }
        /// <summary>
        /// RegisterSourceInfo ties each object to a line and column in the named XAML file, so
        /// diagnostics tools can point back to its markup.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        void InitializeComponent()
        {
            if (Xamarin.Forms.Internals.ResourceLoader.IsEnabled) {
                if (Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery{AssemblyName = typeof (SharedControlsYellowTheme).GetTypeInfo().Assembly.GetName (), ResourcePath = "SharedTheme/SharedControlsYellowTheme.xaml", Instance=this})) {
                    __InitComponentRuntime();
                    return;
                }
            }
            if (XamlLoader.XamlFileProvider != null && XamlLoader.XamlFileProvider(GetType()) != null) {
                __InitComponentRuntime();
                return;
            }
            var __global_resources = new Xamarin.Forms.Color(1d, 0.9960784316062927d, 0.9215686321258545d, 1d);
            
            {
                var __global_sharedcontrolssharedcolors_1 = new SharedControlsSharedColors();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__global_sharedcontrolssharedcolors_1, new System.Uri("SharedTheme/SharedControlsYellowTheme.xaml;assembly=Priderel.Shared.Mobile.Framework", System.UriKind.RelativeOrAbsolute), 9, 10);
                
                var __global_nameScope_2 = new Xamarin.Forms.Internals.NameScope ();
                {
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(this, new System.Uri("SharedTheme/SharedControlsYellowTheme.xaml;assembly=Priderel.Shared.Mobile.Framework", System.UriKind.RelativeOrAbsolute), 2, 2);
                    MergedDictionaries.Add(__global_sharedcontrolssharedcolors_1);
                    
                    Add("PopupScrollViewBackgroundColor", __global_resources);
                }
            }
        }
        void __InitComponentRuntime () {
            Extensions.LoadFromXaml<SharedControlsYellowTheme>(this, typeof (SharedControlsYellowTheme));
        }
    }
}
