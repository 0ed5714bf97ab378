/*
 * Builds a resource dictionary that merges a newly constructed SharedControlsSharedColors and then
 * adds one color of its own under PopupScrollViewBackgroundColor.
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
    [XamlFilePath ("SharedTheme/SharedControlsBlueTheme.xaml")]
    public class SharedControlsBlueTheme : ResourceDictionary
    {
        public SharedControlsBlueTheme ()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Each branch that finds XAML to load at run time returns at once, so the code-built
        /// entries below are never added on top of the loaded ones.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        void InitializeComponent()
        {
            if (Xamarin.Forms.Internals.ResourceLoader.IsEnabled) {
                if (Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery{AssemblyName = typeof (SharedControlsBlueTheme).GetTypeInfo().Assembly.GetName (), ResourcePath = "SharedTheme/SharedControlsBlueTheme.xaml", Instance=this})) {
                    __InitComponentRuntime();
                    return;
                }
            }
            if (XamlLoader.XamlFileProvider != null && XamlLoader.XamlFileProvider(GetType()) != null) {
                __InitComponentRuntime();
                return;
            }
            var __global_resources = new Xamarin.Forms.Color(0.9176470637321472d, 0.9647058844566345d, 0.9921568632125854d, 1d);
            
            {
                var __global_sharedcontrolssharedcolors_1 = new SharedControlsSharedColors();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__global_sharedcontrolssharedcolors_1, new System.Uri("SharedTheme/SharedControlsBlueTheme.xaml;assembly=Priderel.Shared.Mobile.Framework", System.UriKind.RelativeOrAbsolute), 9, 10);
                
                var __global_nameScope_2 = new Xamarin.Forms.Internals.NameScope ();
                {
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(this, new System.Uri("SharedTheme/SharedControlsBlueTheme.xaml;assembly=Priderel.Shared.Mobile.Framework", System.UriKind.RelativeOrAbsolute), 2, 2);
                    MergedDictionaries.Add(__global_sharedcontrolssharedcolors_1);
                    
                    Add("PopupScrollViewBackgroundColor", __global_resources);
                }
            }
        }
        void __InitComponentRuntime () {
            Extensions.LoadFromXaml<SharedControlsBlueTheme>(this, typeof (SharedControlsBlueTheme));
        }
    }
}
