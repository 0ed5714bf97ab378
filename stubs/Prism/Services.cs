// Stands in for Prism's dialog service (Prism.Services) behind RegisterDialog: the view registered
// under the name is shown modally on the window; the returned task ends when the view is popped.
using Prism.Common;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Navigation;

namespace Prism.Services;

public interface IDialogService
{
    Task ShowDialogAsync(string name, INavigationParameters parameters = null);
}

internal sealed class DialogService(IContainerProvider container, IWindowManager windowManager) : IDialogService
{
    public async Task ShowDialogAsync(string name, INavigationParameters parameters = null)
    {
        var prism = (PrismContainer)container;
        if (!prism.Dialogs.TryGetValue(name, out var view))
            throw new KeyNotFoundException($"No dialog is registered as '{name}'.");
        var page = MvvmHelpers.CreateView(prism, view, null);
        await MvvmHelpers.InitializeAsync(page, parameters ?? new NavigationParameters());
        var window = windowManager.Current ?? throw new InvalidOperationException("There is no window to show the dialog in.");
        var closed = new TaskCompletionSource();
        void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (e.Modal != page)
                return;
            window.ModalPopped -= OnModalPopped;
            MvvmHelpers.Destroy(page);
            closed.SetResult();
        }
        window.ModalPopped += OnModalPopped;
        await window.Navigation.PushModalAsync(page);
        await closed.Task;
    }
}
