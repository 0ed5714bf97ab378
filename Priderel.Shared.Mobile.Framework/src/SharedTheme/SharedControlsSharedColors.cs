/*
 * Builds the color dictionary that the theme dictionaries merge: forty-one named popup, search
 * view and form colors, each added under a fixed key.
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
    [XamlFilePath ("SharedTheme/SharedControlsSharedColors.xaml")]
    public class SharedControlsSharedColors : ResourceDictionary
    {
        public SharedControlsSharedColors ()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Only the color for PopupBackgroundColor has alpha below 1, at about 0.6; every other
        /// entry passes 1 and is opaque.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        void InitializeComponent()
        {
            if (Xamarin.Forms.Internals.ResourceLoader.IsEnabled) {
                if (Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery{AssemblyName = typeof (SharedControlsSharedColors).GetTypeInfo().Assembly.GetName (), ResourcePath = "SharedTheme/SharedControlsSharedColors.xaml", Instance=this})) {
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
            var __global_resources_1 = new Xamarin.Forms.Color(0.8078431487083435d, 0.8235294222831726d, 0.8509804010391235d, 0.6000000238418579d);
            var __global_resources_2 = new Xamarin.Forms.Color(1d, 1d, 1d, 1d);
            var __global_resources_3 = new Xamarin.Forms.Color(0.6980392336845398d, 0.7215686440467834d, 0.7607843279838562d, 1d);
            var __global_resources_4 = new Xamarin.Forms.Color(1d, 1d, 1d, 1d);
            var __global_resources_5 = new Xamarin.Forms.Color(0.5843137502670288d, 0.6196078658103943d, 0.6745098233222961d, 1d);
            var __global_resources_6 = new Xamarin.Forms.Color(0.9607843160629272d, 0.30588236451148987d, 0.3686274588108063d, 1d);
            var __global_resources_7 = new Xamarin.Forms.Color(1d, 0.0784313753247261d, 0.46666666865348816d, 1d);
            var __global_resources_8 = new Xamarin.Forms.Color(0.9372549057006836d, 0.5686274766921997d, 0.7254902124404907d, 1d);
            var __global_resources_9 = new Xamarin.Forms.Color(0.9215686321258545d, 0.9254902005195618d, 0.9372549057006836d, 1d);
            var __global_resources_10 = new Xamarin.Forms.Color(0.7843137383460999d, 0.7843137383460999d, 0.7843137383460999d, 1d);
            var __global_resources_11 = new Xamarin.Forms.Color(0.3019607961177826d, 0.3019607961177826d, 0.3019607961177826d, 1d);
            var __global_resources_12 = new Xamarin.Forms.Color(0.2078431397676468d, 0.2078431397676468d, 0.2078431397676468d, 1d);
            var __global_resources_13 = new Xamarin.Forms.Color(0.8980392217636108d, 0.8980392217636108d, 0.8980392217636108d, 1d);
            var __global_resources_14 = new Xamarin.Forms.Color(0.5333333611488342d, 0.5333333611488342d, 0.5333333611488342d, 1d);
            var __global_resources_15 = new Xamarin.Forms.Color(1d, 0.0784313753247261d, 0.46666666865348816d, 1d);
            var __global_resources_16 = new Xamarin.Forms.Color(0.6980392336845398d, 0.7215686440467834d, 0.7607843279838562d, 1d);
            var __global_resources_17 = new Xamarin.Forms.Color(0.33725491166114807d, 0.33725491166114807d, 0.33725491166114807d, 1d);
            var __global_resources_18 = new Xamarin.Forms.Color(0.3019607961177826d, 0.3019607961177826d, 0.3019607961177826d, 1d);
            var __global_resources_19 = new Xamarin.Forms.Color(0.9019607901573181d, 0.9019607901573181d, 0.9019607901573181d, 1d);
            var __global_resources_20 = new Xamarin.Forms.Color(0.9764705896377563d, 0.9764705896377563d, 0.9764705896377563d, 1d);
            var __global_resources_21 = new Xamarin.Forms.Color(1d, 1d, 1d, 1d);
            var __global_resources_22 = new Xamarin.Forms.Color(0.9058823585510254d, 0.9058823585510254d, 0.9058823585510254d, 1d);
            var __global_resources_23 = new Xamarin.Forms.Color(0.8509804010391235d, 0.8509804010391235d, 0.8509804010391235d, 1d);
            var __global_resources_24 = new Xamarin.Forms.Color(0.9215686321258545d, 0.34117648005485535d, 0.34117648005485535d, 1d);
            var __global_resources_25 = new Xamarin.Forms.Color(1d, 0.0784313753247261d, 0.46666666865348816d, 1d);
            var __global_resources_26 = new Xamarin.Forms.Color(0d, 0d, 0d, 1d);
            var __global_resources_27 = new Xamarin.Forms.Color(0.9372549057006836d, 0.5686274766921997d, 0.7254902124404907d, 1d);
            var __global_resources_28 = new Xamarin.Forms.Color(0.8509804010391235d, 0.8509804010391235d, 0.8509804010391235d, 1d);
            var __global_resources_29 = new Xamarin.Forms.Color(0.33725491166114807d, 0.33725491166114807d, 0.33725491166114807d, 1d);
            var __global_resources_30 = new Xamarin.Forms.Color(0.2078431397676468d, 0.2078431397676468d, 0.2078431397676468d, 1d);
            var __global_resources_31 = new Xamarin.Forms.Color(0.8980392217636108d, 0.8980392217636108d, 0.8980392217636108d, 1d);
            var __global_resources_32 = new Xamarin.Forms.Color(0.9803921580314636d, 0.9803921580314636d, 0.9803921580314636d, 1d);
            var __global_resources_33 = new Xamarin.Forms.Color(0.11372549086809158d, 0.11372549086809158d, 0.11372549086809158d, 1d);
            var __global_resources_34 = new Xamarin.Forms.Color(0.9019607901573181d, 0d, 0d, 1d);
            var __global_resources_35 = new Xamarin.Forms.Color(0.8470588326454163d, 0.8470588326454163d, 0.8470588326454163d, 1d);
            var __global_resources_36 = new Xamarin.Forms.Color(0.1764705926179886d, 0.5882353186607361d, 0.5686274766921997d, 1d);
            var __global_resources_37 = new Xamarin.Forms.Color(0.4000000059604645d, 0.4000000059604645d, 0.4000000059604645d, 1d);
            var __global_resources_38 = new Xamarin.Forms.Color(0.27843138575553894d, 0.27843138575553894d, 0.27843138575553894d, 1d);
            var __global_resources_39 = new Xamarin.Forms.Color(1d, 0.0784313753247261d, 0.46666666865348816d, 1d);
            var __global_resources_40 = new Xamarin.Forms.Color(0.9803921580314636d, 0.9803921580314636d, 0.9803921580314636d, 1d);
            
            {
                
                var __global_nameScope_41 = new Xamarin.Forms.Internals.NameScope ();
                {
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(this, new System.Uri("SharedTheme/SharedControlsSharedColors.xaml;assembly=Priderel.Shared.Mobile.Framework", System.UriKind.RelativeOrAbsolute), 2, 2);
                    Add("PopupBaseBlackColor", __global_resources);
                    Add("PopupBaseWhiteColor", __global_resources_0);
                    Add("PopupBackgroundColor", __global_resources_1);
                    Add("PopupCellBackgroundColor", __global_resources_2);
                    Add("PopupSeparatorColor", __global_resources_3);
                    Add("PopupContentBackgroundColor", __global_resources_4);
                    Add("PopupDetailTextColor", __global_resources_5);
                    Add("PopupCancelTextColor", __global_resources_6);
                    Add("PopupActionHighlightColor", __global_resources_7);
                    Add("PopupActionHighlightDisabledColor", __global_resources_8);
                    Add("PopupTitleViewSeparatorColor", __global_resources_9);
                    Add("PopupTemplateSeparatorColor", __global_resources_10);
                    Add("PopupCloseIconColor", __global_resources_11);
                    Add("PopupEditorTextColor", __global_resources_12);
                    Add("PopupEditPageBackground", __global_resources_13);
                    Add("PopupEditorPlaceHolderColor", __global_resources_14);
                    Add("PopupDefaultSpinnerColor", __global_resources_15);
                    Add("PopupBorderShadowColor", __global_resources_16);
                    Add("SearchViewPlaceholderText", __global_resources_17);
                    Add("SearchViewIcon", __global_resources_18);
                    Add("SearchViewBackground", __global_resources_19);
                    Add("PopupNavigationBarBackgroundColor", __global_resources_20);
                    Add("EFormCellBackgroundColor", __global_resources_21);
                    Add("EFormCellBorderColor", __global_resources_22);
                    Add("EFormFieldPlaceHolderColor", __global_resources_23);
                    Add("EFormFieldValidationErrorColor", __global_resources_24);
                    Add("EFormActionHighlightColor", __global_resources_25);
                    Add("EFormHeaderTextColor", __global_resources_26);
                    Add("EFormActionHighlightDisabledColor", __global_resources_27);
                    Add("EFormGray2-PlaceholderText", __global_resources_28);
                    Add("EFormGray4-Input", __global_resources_29);
                    Add("EFormGray5-Label", __global_resources_30);
                    Add("EFormSeparatorBackground", __global_resources_31);
                    Add("EFormGroupedListBackground", __global_resources_32);
                    Add("EFormGuidanceTextColor", __global_resources_33);
                    Add("EFormGuidanceValidationTextColor", __global_resources_34);
                    Add("EFormSeparatorColor", __global_resources_35);
                    Add("EFormSelectionIndicatorColor", __global_resources_36);
                    Add("EFormInputTextColor", __global_resources_37);
                    Add("EFormDigGroupSubHeaderTextColor", __global_resources_38);
                    Add("EFormMinMaxIntEntryHighlightColor", __global_resources_39);
                    Add("EFormCellSeparatorColor", __global_resources_40);
                }
            }
        }
        void __InitComponentRuntime () {
            Extensions.LoadFromXaml<SharedControlsSharedColors>(this, typeof (SharedControlsSharedColors));
        }
    }
}
