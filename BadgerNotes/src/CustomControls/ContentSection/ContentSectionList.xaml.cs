/*
 * A content view that exposes a list of content items as a bindable property, so a page can bind
 * sections to it; the XAML part of the class is built when the control is constructed.
 */
using Priderel.PatientPortal.ServiceModels.GenericContent;

namespace BadgerNotes.CustomControls.ContentSection
{
    public partial class ContentSectionList : ContentView
    {
        /// <summary>
        /// Stores the value behind BaseSections; with one-way binding, changes flow from the bound
        /// source into this control but not back.
        /// </summary>
        public static readonly BindableProperty BaseSectionsProperty = BindableProperty.Create(
                nameof(BaseSections),
                typeof(List<BaseContent>),
                typeof(ContentSectionList),
                defaultValue: new List<BaseContent>(),
                defaultBindingMode: BindingMode.OneWay
            );

        public List<BaseContent> BaseSections
        {
            get => (List<BaseContent>)GetValue(BaseSectionsProperty);
            set => SetValue(BaseSectionsProperty, value);
        }

        public ContentSectionList()
        {
            // Builds the children declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
