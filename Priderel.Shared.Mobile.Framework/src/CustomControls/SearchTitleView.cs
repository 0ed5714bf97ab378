/*
 * Hosts a single SearchBar whose text and placeholder are bound to this view's bindable
 * properties, so a page binds only to SearchTitleView. The bar's search button calls Search.
 * Clearing is detected in the SearchText change callback rather than in the bar, so SearchReset is
 * raised both when the user empties the box and when a binding clears SearchText.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls
{
    /// <summary>
    /// A search box. Submitting a text of at least MinimumSearchCharacters runs SearchCommand with
    /// it; emptying a text that was there raises SearchReset.
    /// </summary>
    public class SearchTitleView : ContentView
    {
        public static readonly BindableProperty SearchTextProperty = BindableProperty.Create(nameof(SearchText), typeof(string), typeof(SearchTitleView), null, BindingMode.TwoWay,
            propertyChanged: (view, old, text) =>
            {
                // Fires only when the text goes from something to null or empty: "ab" to "" raises
                // SearchReset, but "" to null or null to "a" does not.
                if (!string.IsNullOrEmpty((string)old) && string.IsNullOrEmpty((string)text))
                    ((SearchTitleView)view).SearchReset?.Invoke(view, EventArgs.Empty);
            });
        public static readonly BindableProperty SearchCommandProperty = BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(SearchTitleView));
        /// <summary>
        /// No default is given, so the int default 0 applies and any text, even null, passes the
        /// length check in Search until this property is set.
        /// </summary>
        public static readonly BindableProperty MinimumSearchCharactersProperty = BindableProperty.Create(nameof(MinimumSearchCharacters), typeof(int), typeof(SearchTitleView));
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(SearchTitleView));

        public SearchTitleView()
        {
            var searchBar = new SearchBar();
            // The text written here also flows back into SearchText as the user types, so deleting
            // the last character reaches the reset callback.
            searchBar.SetBinding(SearchBar.TextProperty, new Binding(nameof(SearchText), BindingMode.TwoWay, source: this));
            searchBar.SetBinding(SearchBar.PlaceholderProperty, new Binding(nameof(PlaceholderText), source: this));
            searchBar.SearchButtonPressed += (_, _) => Search();
            Content = searchBar;
        }

        public event EventHandler SearchReset;

        public string SearchText { get => (string)GetValue(SearchTextProperty); set => SetValue(SearchTextProperty, value); }
        public ICommand SearchCommand { get => (ICommand)GetValue(SearchCommandProperty); set => SetValue(SearchCommandProperty, value); }
        public int MinimumSearchCharacters { get => (int)GetValue(MinimumSearchCharactersProperty); set => SetValue(MinimumSearchCharactersProperty, value); }
        public string PlaceholderText { get => (string)GetValue(PlaceholderTextProperty); set => SetValue(PlaceholderTextProperty, value); }

        public void Search()
        {
            // A null text counts as length 0. With MinimumSearchCharacters 3, "ab" does nothing,
            // while "abc" runs the command only if one is set and its CanExecute returns true.
            if ((SearchText?.Length ?? 0) >= MinimumSearchCharacters && SearchCommand?.CanExecute(SearchText) == true)
                SearchCommand.Execute(SearchText);
        }
    }
}
