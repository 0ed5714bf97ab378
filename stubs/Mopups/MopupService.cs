// Stands in for Mopups' IPopupNavigation, MopupService and ConfigureMopups (Mopups package, not served
// here): a real popup stack; a pushed popup joins the app's window (so it finds the app's resources and
// MAUI lets it appear) and gets Appearing, a removed one gets Disappearing. Nothing is drawn.
using Mopups.Pages;

namespace Mopups.Interfaces
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Mopups.Services
{
    using Mopups.Interfaces;

    public static class MopupService
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        sealed class PopupNavigation : IPopupNavigation
        {
            readonly List<PopupPage> _stack = new();

            public IReadOnlyList<PopupPage> PopupStack => _stack.ToArray();

            /// <summary>
            /// The animate argument is ignored and nothing is drawn in this stub, unlike Mopups,
            /// which shows the popup over the app's window and runs its animation when animate is
            /// true.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (_stack.Contains(page))
                    throw new InvalidOperationException("The popup is already on the popup stack.");
                _stack.Add(page);
                page.Parent ??= Application.Current?.Windows.FirstOrDefault();
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true) =>
                _stack.Count == 0 ? throw new InvalidOperationException("No popup to pop.") : RemovePageAsync(_stack[^1], animate);

            public async Task PopAllAsync(bool animate = true)
            {
                while (_stack.Count > 0)
                    await RemovePageAsync(_stack[^1], animate);
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (!_stack.Remove(page))
                    throw new InvalidOperationException("The popup is not on the popup stack.");
                page.SendDisappearing();
                if (page.Parent is Window)
                    page.Parent = null;
                return Task.CompletedTask;
            }
        }
    }
}

namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder)
        {
            builder.Services.AddSingleton(Services.MopupService.Instance);
            return builder;
        }
    }
}
