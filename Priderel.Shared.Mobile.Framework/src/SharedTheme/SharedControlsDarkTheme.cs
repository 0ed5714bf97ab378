/*
 * When built in code rather than loaded from XAML, holds two opaque colors under
 * PopupBaseBlackColor and PopupBaseWhiteColor and merges no other dictionary.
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
    [XamlFilePath ("SharedTheme/SharedControlsDarkTheme.xaml")]
    public class SharedControlsDarkTheme : ResourceDictionary
    {
        public SharedControlsDarkTheme ()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Colors here take red, green, blue and alpha from 0 to 1, so (0,0,0,1) is opaque black
        /// and (1,1,1,1) is opaque white.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        void InitializeComponent()
        {
            if (Xamarin.Forms.Internals.ResourceLoader.IsEnabled) {
                if (Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery{AssemblyName = typeof (SharedControlsDarkTheme).GetTypeInfo().Assembly.GetName (), ResourcePath = "SharedTheme/SharedControlsDarkTheme.xaml", Instance=this})) {
                    __InitComponentRuntime();
                    return;
                }
            }
            if (XamlLoader.XamlFileProvider != null && XamlLoader.XamlFileProvider(GetType()) != null) {
                __InitComponentRuntime();
                return;
            }
            var __global_resources = new Xamarin.Forms.Color(0d, 0d, 0d, 1d);
            var __global_resources_0 = new Xamarin.Forms.Color(1d, 1d, 1d, 1d);
            
            {
                
                var __global_nameScope_1 = new Xamarin.Forms.Internals.NameScope ();
                {
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(this, new System.Uri("SharedTheme/SharedControlsDarkTheme.xaml;assembly=Priderel.Shared.Mobile.Framework", System.UriKind.RelativeOrAbsolute), 2, 2);
                    Add("PopupBaseBlackColor", __global_resources);
                    Add("PopupBaseWhiteColor", __global_resources_0);
                }
            }
        }
        void __InitComponentRuntime () {
            Extensions.LoadFromXaml<SharedControlsDarkTheme>(this, typeof (SharedControlsDarkTheme));
        }
    }
}
