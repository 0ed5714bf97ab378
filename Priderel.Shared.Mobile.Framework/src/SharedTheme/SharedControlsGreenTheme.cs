/*
 * Builds a resource dictionary that puts its own PopupScrollViewBackgroundColor alongside a newly
 * constructed SharedControlsSharedColors merged in.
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
    [XamlFilePath ("SharedTheme/SharedControlsGreenTheme.xaml")]
    public class SharedControlsGreenTheme : ResourceDictionary
    {
        public SharedControlsGreenTheme ()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The merged dictionary is attached before the own key is added, and on lookup a key held
        /// directly in this dictionary is found before the same key in a merged one.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        void InitializeComponent()
        {
            if (Xamarin.Forms.Internals.ResourceLoader.IsEnabled) {
                if (Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery{AssemblyName = typeof (SharedControlsGreenTheme).GetTypeInfo().Assembly.GetName (), ResourcePath = "SharedTheme/SharedControlsGreenTheme.xaml", Instance=this})) {
                    __InitComponentRuntime();
                    return;
                }
            }
            if (XamlLoader.XamlFileProvider != null && XamlLoader.XamlFileProvider(GetType()) != null) {
                __InitComponentRuntime();
                return;
            }
            var __global_resources = new Xamarin.Forms.Color(0.8941176533699036d, 0.95686274766922d, 0.9372549057006836d, 1d);
            
            {
                var __global_sharedcontrolssharedcolors_1 = new SharedControlsSharedColors();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__global_sharedcontrolssharedcolors_1, new System.Uri("SharedTheme/SharedControlsGreenTheme.xaml;assembly=Priderel.Shared.Mobile.Framework", System.UriKind.RelativeOrAbsolute), 9, 10);
                
                var __global_nameScope_2 = new Xamarin.Forms.Internals.NameScope ();
                {
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(this, new System.Uri("SharedTheme/SharedControlsGreenTheme.xaml;assembly=Priderel.Shared.Mobile.Framework", System.UriKind.RelativeOrAbsolute), 2, 2);
                    MergedDictionaries.Add(__global_sharedcontrolssharedcolors_1);
                    
                    Add("PopupScrollViewBackgroundColor", __global_resources);
                }
            }
        }
        void __InitComponentRuntime () {
            Extensions.LoadFromXaml<SharedControlsGreenTheme>(this, typeof (SharedControlsGreenTheme));
        }
    }
}
