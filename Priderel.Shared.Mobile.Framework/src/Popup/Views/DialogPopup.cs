using System.Collections;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Mopups.Pages;

namespace Priderel.Shared.Mobile.Framework.Popup.Views
{
    /// <summary>
    /// A popup that waits for one answer. It is its own BindingContext, so its commands are what
    /// the user taps. Cancelling, or closing it without an answer, answers CancelResult. The
    /// content is built when it first appears, after the caller has set its texts.
    /// </summary>
    public abstract class DialogPopup<TResult> : PopupPage
    {
        private readonly TaskCompletionSource<TResult> _answer = new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);

        protected DialogPopup()
        {
            BindingContext = this;
            CloseWhenBackgroundIsClicked = false;
            ConfirmCommand = new Command(() => Answer(ConfirmResult()));
            CancelCommand = new Command(() => Answer(CancelResult()));
            SelectCommand = new Command<object>(Select);
        }

        public ICommand ConfirmCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand SelectCommand { get; }

        protected Task<TResult> Response => _answer.Task;

        /// <summary>
        /// Only the first answer counts.
        /// </summary>
        protected void Answer(TResult result) => _answer.TrySetResult(result);

        protected virtual TResult ConfirmResult() => default;

        protected virtual TResult CancelResult() => default;

        protected virtual void Select(object item)
        {
        }

        protected abstract View CreateContent();

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Content != null)
                return;
            var frame = new Border { Padding = 20, Margin = 20, VerticalOptions = LayoutOptions.Center, Content = CreateContent() };
            frame.SetDynamicResource(BackgroundColorProperty, "PopupContentBackgroundColor");
            Content = frame;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Answer(CancelResult());
        }

        protected static Label Caption(string text) => new Label { Text = text, IsVisible = !string.IsNullOrEmpty(text) };

        protected static Button Button(string text, ICommand command) => new Button { Text = text, Command = command };

        protected static VerticalStackLayout Stack(params View[] views)
        {
            var stack = new VerticalStackLayout { Spacing = 10 };
            foreach (var view in views)
                stack.Children.Add(view);
            return stack;
        }

        /// <summary>
        /// A list of the items, each shown by the property named by displayPath (the item itself
        /// when null); choosing a row calls Select.
        /// </summary>
        protected CollectionView List(IEnumerable items, string displayPath)
        {
            var list = new CollectionView
            {
                ItemsSource = items,
                SelectionMode = SelectionMode.Single,
                ItemTemplate = new DataTemplate(() =>
                {
                    var label = new Label { Padding = 10 };
                    label.SetBinding(Label.TextProperty, string.IsNullOrEmpty(displayPath) ? "." : displayPath);
                    return label;
                })
            };
            list.SelectionChanged += (_, e) =>
            {
                if (list.SelectionMode == SelectionMode.Single && e.CurrentSelection.Count > 0)
                    Select(e.CurrentSelection[0]);
            };
            return list;
        }
    }
}
