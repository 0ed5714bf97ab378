// Stand-in for the phone's web view (the browser engine behind MAUI's WebView, which plain net10.0
// lacks). It joins every WebView as the view joins a page (MAUI's VisualDiagnostics reports each
// element added to the visual tree) and, once the page is in a window, shows the WebView's Source as
// a phone does: a UrlWebViewSource is loaded over HTTP with the phone's web cookies, raising
// Navigating and Navigated for each address it passes through, redirects included (a cancelled
// Navigating stops there); an HtmlWebViewSource's content is simply held. EvaluateJavaScriptAsync is
// answered from the HTML shown, for the element lookups the app makes
// (document.getElementById('id').innerText, .textContent or .innerHTML), as Android answers: the
// JSON of the value, or null when there is no such element. Nothing is drawn and no script runs.
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Microsoft.Maui.Controls.Xaml.Diagnostics;

namespace BadgerNotes.Device;

public sealed class PhoneWebView
{
    static PhoneWebView? _installed;
    static readonly Regex ElementLookup = new(@"getElementById\(\\?['""]([^'""\\]+)\\?['""]\)\.(innerText|textContent|innerHTML)");
    static readonly JsonSerializerOptions AsJavaScript = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    readonly ConditionalWeakTable<WebView, Tab> _tabs = new();
    readonly HttpClient _http = new(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });

    /// <summary>Joins the WebViews made from now on, in place of the last phone's web view.</summary>
    internal void Install()
    {
        if (_installed != null)
            VisualDiagnostics.VisualTreeChanged -= _installed.OnVisualTreeChanged;
        _installed = this;
        // MAUI reports the visual tree's changes only with its diagnostics switched on.
        AppContext.SetSwitch("Microsoft.Maui.RuntimeFeature.EnableDiagnostics", true);
        VisualDiagnostics.VisualTreeChanged += OnVisualTreeChanged;
    }

    void OnVisualTreeChanged(object? sender, VisualTreeChangeEventArgs e)
    {
        if (e.ChangeType == VisualTreeChangeType.Add && e.Child is WebView view && !_tabs.TryGetValue(view, out _))
            _tabs.Add(view, new Tab(this, view));
    }

    /// <summary>One WebView's page: the source shown, and the address and HTML loaded for it.</summary>
    sealed class Tab
    {
        readonly PhoneWebView _phone;
        readonly WebView _view;
        WebViewSource? _shown;
        string? _html;
        int _load;

        public Tab(PhoneWebView phone, WebView view)
        {
            (_phone, _view) = (phone, view);
            view.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName is nameof(WebView.Source) or nameof(WebView.Window))
                    Show();
            };
            ((IWebViewController)view).EvaluateJavaScriptRequested += script => Task.FromResult(Evaluate(script));
            Show();
        }

        // A source is shown once its view is in a window, as on the phone's screen.
        void Show()
        {
            if (_view.Window == null || _view.Source == _shown)
                return;
            _shown = _view.Source;
            var load = ++_load;
            if (_shown is UrlWebViewSource { Url: { } url })
                _ = LoadAsync(url, load);
            else
                _html = (_shown as HtmlWebViewSource)?.Html;
        }

        async Task LoadAsync(string url, int load)
        {
            var address = new Uri(url);
            for (var hops = 0; hops < 20 && load == _load; hops++)
            {
                if (await OnScreen(() => ((IWebView)_view).Navigating(WebNavigationEvent.NewPage, address.ToString())))
                    return;
                HttpResponseMessage response;
                try
                {
                    response = await _phone._http.GetAsync(address);
                }
                catch (HttpRequestException)
                {
                    await Navigated(address, WebNavigationResult.Failure, load);
                    return;
                }
                if ((int)response.StatusCode is >= 300 and < 400 && response.Headers.Location is { } next)
                {
                    await Navigated(address, WebNavigationResult.Success, load);
                    address = new Uri(address, next);
                    continue;
                }
                var html = await response.Content.ReadAsStringAsync();
                if (load != _load)
                    return;
                _html = html;
                await Navigated(address, WebNavigationResult.Success, load);
                return;
            }
        }

        Task Navigated(Uri address, WebNavigationResult result, int load) => load != _load ? Task.CompletedTask :
            OnScreen(() => { ((IWebView)_view).Navigated(WebNavigationEvent.NewPage, address.ToString(), result); return true; });

        Task<bool> OnScreen(Func<bool> raise) => _view.Dispatcher.DispatchAsync(raise);

        string Evaluate(string script)
        {
            var lookup = ElementLookup.Match(script);
            if (!lookup.Success || _html == null)
                return "null";
            var document = new HtmlDocument();
            document.LoadHtml(_html);
            var element = document.GetElementbyId(lookup.Groups[1].Value);
            if (element == null)
                return "null";
            var value = lookup.Groups[2].Value == "innerHTML" ? element.InnerHtml : HtmlEntity.DeEntitize(element.InnerText);
            return JsonSerializer.Serialize(value, AsJavaScript);
        }
    }
}
