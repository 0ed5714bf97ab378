/*
 * Watches a WebView's navigations during sign-in: after each page loads, the URL is compared with
 * the view model's success and failure redirect URIs, and the WebView is passed to the view model
 * to read login details or the error page.
 */
using BadgerNotes.ViewModels.Auth;

namespace BadgerNotes.Views.Auth;

public partial class NhsLoginPage : ContentPage
{
    NhsLoginPageViewModel _vm;

    public NhsLoginPage()
    {
        InitializeComponent();
    }

    private async void WebView_NavigatedAsync(object sender, WebNavigatedEventArgs e)
    {
        _vm = BindingContext as NhsLoginPageViewModel;

        if (_vm != null)
        {
            // Success is a case-insensitive prefix match checked first, so a URL matching both
            // counts as success; failure needs a case-sensitive suffix match.
            if (e.Url.StartsWith(_vm.NhsLoginSuccessRedirectUri, StringComparison.CurrentCultureIgnoreCase))
            {
                await _vm.ParseLoginDetailsAsync(_webView);             
            }
            else if(e.Url.EndsWith(_vm.NhsLoginFailedRedirectUri))
            {
                await _vm.ParseErrorPageAsync(_webView);
            }
        }
    }

    private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
        
    }
}
