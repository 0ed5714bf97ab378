/*
 * Builds a resource dictionary that merges a fresh SharedControlsSharedColors and adds its own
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
    [XamlFilePath ("SharedTheme/SharedControlsLightTheme.xaml")]
    public class SharedControlsLightTheme : ResourceDictionary
    {
        public SharedControlsLightTheme ()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Each theme instance constructs its own SharedControlsSharedColors, so the shared color
        /// entries are built again for every theme object created.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        void InitializeComponent()
        {
            if (Xamarin.Forms.Internals.ResourceLoader.IsEnabled) {
                if (Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery{AssemblyName = typeof (SharedControlsLightTheme).GetTypeInfo().Assembly.GetName (), ResourcePath = "SharedTheme/SharedControlsLightTheme.xaml", Instance=this})) {
                    __InitComponentRuntime();
                    return;
                }
            }
            if (XamlLoader.XamlFileProvider != null && XamlLoader.XamlFileProvider(GetType()) != null) {
                __InitComponentRuntime();
                return;
            }
            var __global_resources = new Xamarin.Forms.Color(0.9803921580314636d, 0.9803921580314636d, 0.9803921580314636d, 1d);
            
            {
                var __global_sharedcontrolssharedcolors_1 = new SharedControlsSharedColors();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__global_sharedcontrolssharedcolors_1, new System.Uri("SharedTheme/SharedControlsLightTheme.xaml;assembly=Priderel.Shared.Mobile.Framework", System.UriKind.RelativeOrAbsolute), 9, 10);
                
                var __global_nameScope_2 = new Xamarin.Forms.Internals.NameScope ();
                {
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(this, new System.Uri("SharedTheme/SharedControlsLightTheme.xaml;assembly=Priderel.Shared.Mobile.Framework", System.UriKind.RelativeOrAbsolute), 2, 2);
                    MergedDictionaries.Add(__global_sharedcontrolssharedcolors_1);
                    
                    Add("PopupScrollViewBackgroundColor", __global_resources);
                }
            }
        }
        void __InitComponentRuntime () {
            Extensions.LoadFromXaml<SharedControlsLightTheme>(this, typeof (SharedControlsLightTheme));
        }
    }
}
