/*
 * Declares the parameterless ReportsPage constructor, which does nothing beyond loading the page's
 * XAML-defined controls.
 */
using BadgerNotes.Resources;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Genomics;
using BadgerNotes.Services.Logging;
using BadgerNotes.Services.Ordering;
using BadgerNotes.Services.Patient;
using BadgerNotes.Services.Patient.Interface;
using BadgerNotes.ViewModels;
using BadgerNotes.ViewModels.MenuItems;
using LocalizationResourceManager.Maui;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Views
{
    public partial class ReportsPage
    {
        public ReportsPage()
        {
            // Named elements stay null until this call, so any setup added here must come after
            // it.
            InitializeComponent();
        }
    }
}
