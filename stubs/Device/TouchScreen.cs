// Stand-in for the phone's touch screen over the app's window: nothing is drawn, so the user's touches
// go to what the pages bind (a view model's command run as its button would run it, a property set as
// its Entry would set it, a named button clicked, a tab chosen, the back button), and what the user sees
// is read off the window (the page stack, the popup's text, the visible page's bound values).
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using Mopups.Pages;
using Mopups.Services;
using Prism.Ioc;
using Prism.Navigation;

namespace BadgerNotes.Device;

public sealed class TouchScreen(Window window)
{
    const int ShownItems = 3;

    /// <summary>Raised on every touch, as Android's activity hears each user interaction.</summary>
    public event Action? Touched;

    public Window Window => window;

    public IReadOnlyList<PopupPage> Popups => MopupService.Instance.PopupStack;

    /// <summary>The page the user sees under the popups: the top modal page, else the window's page, down to the current tab.</summary>
    public Page? VisiblePage => Leaf(window.Navigation.ModalStack.LastOrDefault() ?? window.Page);

    /// <summary>The top popup, else the visible page.</summary>
    public Page? TopPage => (Page?)Popups.LastOrDefault() ?? VisiblePage;

    /// <summary>The visible page's type name, or the top popup's when one is open.</summary>
    public string Top => TopPage?.GetType().Name ?? "";

    /// <summary>The pages bottom to top ("A > B"), then each modal page and popup, marked.</summary>
    public string PageStack
    {
        get
        {
            var parts = new List<string> { Stack(window.Page) };
            parts.AddRange(window.Navigation.ModalStack.Select(modal => "modal " + Stack(modal)));
            parts.AddRange(Popups.Select(popup => "popup " + popup.GetType().Name));
            return string.Join(" | ", parts);
        }
    }

    /// <summary>The texts the top popup shows (its labels and buttons), or null when none is open.</summary>
    public string? PopupText => Popups.LastOrDefault() is { } popup
        ? string.Join(" / ", Descendants(popup).Select(Text).Where(t => !string.IsNullOrWhiteSpace(t)))
        : null;

    /// <summary>A bound value by its path ("Name", "Items[0].Title") from the popup's, page's, views' or holders' view models.</summary>
    public object? Read(string path)
    {
        foreach (var target in Targets(false))
            if (TryResolve(target, path, out var value))
                return value;
        throw new InvalidOperationException($"No bound value '{path}' on {Top}.");
    }

    /// <summary>Runs a command of the top popup's view model, else of the visible page's (or a view's inside it, or its tabs' or flyout's).</summary>
    public void Tap(string command, string? argument = null)
    {
        var (target, found) = Find(command, v => v is ICommand);
        var run = (ICommand)found!;
        var parameter = argument == null ? null : Argument(target, run, argument);
        Touched?.Invoke();
        if (!run.CanExecute(parameter))
            throw new InvalidOperationException($"{command} can't run now.");
        run.Execute(parameter);
    }

    /// <summary>Sets a bound property as its Entry would (or as a picker does, to an item of a bound list: "List[i]"; a switch's value stays a bool), else types into the named entry.</summary>
    public void Type(string property, string text)
    {
        Touched?.Invoke();
        if (Named(property) is InputView entry)
        {
            entry.Text = text;
            return;
        }
        var (target, _) = Find(property, _ => true);
        var (owner, name) = Owner(target, property);
        var info = owner.GetType().GetProperty(name) ?? throw new InvalidOperationException($"No property '{property}'.");
        info.SetValue(owner, text.Contains('[') && TryResolve(target, text, out var item) ? item : Convert(text, info.GetValue(owner) is bool ? typeof(bool) : info.PropertyType));
    }

    /// <summary>Clicks the named button (x:Name, AutomationId or its text), for handlers in code-behind, or touches the named view (its tap, or the tap of the row holding it), or the row a label shows that text in.</summary>
    public void Press(string name)
    {
        Touched?.Invoke();
        switch (Named(name))
        {
            case Button button:
                button.SendClicked();
                break;
            case ImageButton imageButton:
                imageButton.SendClicked();
                break;
            case View view when TapOf(view) is { } found:
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
                    .Invoke(found.Tap, [found.View, null]);
                break;
            default:
                throw new InvalidOperationException($"No button '{name}' on {Top}.");
        }
    }

    // The tap gesture a touch on the element reaches: its own, else that of the nearest view holding it.
    static (View View, TapGestureRecognizer Tap)? TapOf(Element? element)
    {
        for (; element != null; element = element.Parent)
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
                return (view, tap);
        return null;
    }

    /// <summary>Chooses a tab of a tab view on the visible page by its header, else of the tabbed page holding it, by its title or index.</summary>
    public void Tab(string titleOrIndex)
    {
        Touched?.Invoke();
        foreach (var view in VisiblePage is { } page ? Descendants(page) : [])
            if (view.GetType().GetProperty("Items")?.GetValue(view) is IList items && view.GetType().GetProperty("SelectedIndex") is { } selected
                && items.Cast<object>().ToList().FindIndex(i => string.Equals(i.GetType().GetProperty("Header")?.GetValue(i) as string, titleOrIndex, StringComparison.OrdinalIgnoreCase)) is >= 0 and var found)
            {
                selected.SetValue(view, found);
                return;
            }
        var tabs = Holders(VisiblePage).OfType<TabbedPage>().FirstOrDefault() ?? VisiblePage as TabbedPage
            ?? throw new InvalidOperationException($"{Top} has no tabs.");
        tabs.CurrentPage = int.TryParse(titleOrIndex, out var index)
            ? tabs.Children[index]
            : tabs.Children.FirstOrDefault(t => string.Equals(t.Title, titleOrIndex, StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException($"No tab '{titleOrIndex}'.");
    }

    /// <summary>
    /// The phone's back button: the top popup closes unless it refuses; else the app goes back from the
    /// visible page, as Prism does for the window. False when there is nothing to go back to (Android
    /// then leaves the app).
    /// </summary>
    public async Task<bool> BackAsync()
    {
        Touched?.Invoke();
        if (Popups.LastOrDefault() is { } popup)
        {
            if (!popup.SendBackButtonPressed())
                await MopupService.Instance.PopAsync();
            return true;
        }
        var result = await ContainerLocator.Container.Resolve<INavigationService>().GoBackAsync(null);
        return result.Success || result.Exception is not InvalidOperationException;
    }

    /// <summary>What the user sees: the page stack, the popup's text and the bound values.</summary>
    public override string ToString()
    {
        var text = new StringBuilder().AppendLine("pages: " + PageStack);
        if (Popups.LastOrDefault() is { } popup)
        {
            text.AppendLine($"popup {popup.GetType().Name}: {PopupText}");
            if (popup.BindingContext is { } popupModel && popupModel != popup)
                Describe(text, popupModel, "  ");
            Describe(text, popup, "  ", commandsOnly: true);
        }
        if (VisiblePage is not { } page)
            return text.ToString();
        text.AppendLine($"{page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : $" \"{page.Title}\"")}");
        if (page.BindingContext is { } model)
            Describe(text, model, "  ");
        foreach (var (view, viewModel) in Views(page).Take(8))
        {
            text.AppendLine($"  view {view.GetType().Name} ({viewModel.GetType().Name})");
            Describe(text, viewModel, "    ");
        }
        var shown = new HashSet<object>(Views(page).Select(v => v.ViewModel).Append(page.BindingContext ?? page), ReferenceEqualityComparer.Instance);
        foreach (var holder in Holders(page).Where(h => h.BindingContext != null && shown.Add(h.BindingContext)))
        {
            text.AppendLine($"  in {holder.GetType().Name}" + (holder is TabbedPage tabs
                ? " tabs: " + string.Join(", ", tabs.Children.Select(t => (t == tabs.CurrentPage ? "*" : "") + t.Title)) : ""));
            Describe(text, holder.BindingContext, "    ");
        }
        return text.ToString();
    }

    // Where touches go, first to last: the top popup's view model and the popup (nothing else while it
    // covers the page), else the visible page's view model, its views', the page, then its holders'.
    IEnumerable<object> Targets(bool touch)
    {
        if (Popups.LastOrDefault() is { } popup)
        {
            if (popup.BindingContext is { } popupModel)
                yield return popupModel;
            yield return popup;
            if (touch)
                yield break;
        }
        if (VisiblePage is not { } page)
            yield break;
        if (page.BindingContext is { } model)
            yield return model;
        foreach (var (_, viewModel) in Views(page))
            yield return viewModel;
        yield return page;
        foreach (var holder in Holders(page))
        {
            if (holder.BindingContext is { } holderModel)
                yield return holderModel;
            if (holder is FlyoutPage { Flyout.BindingContext: { } menuModel })
                yield return menuModel;
        }
    }

    (object Target, object? Value) Find(string path, Func<object?, bool> wanted)
    {
        foreach (var target in Targets(true))
            if (TryResolve(target, path, out var value) && wanted(value))
                return (target, value);
        throw new InvalidOperationException($"No '{path}' on {Top}.");
    }

    // The element named so in the top page: x:Name, AutomationId, StyleId, a button's text, or a label showing it in a row a touch reaches.
    Element? Named(string name)
    {
        if (TopPage is not { } page)
            return null;
        return page.FindByName(name) as Element
            ?? Descendants(page).FirstOrDefault(e => e is VisualElement v && (v.AutomationId == name || v.StyleId == name))
            ?? (Element?)Descendants(page).OfType<Button>().FirstOrDefault(b => string.Equals(b.Text, name, StringComparison.OrdinalIgnoreCase))
            ?? Descendants(page).OfType<Label>().FirstOrDefault(l => l.IsVisible && l.Text == name && TapOf(l) != null);
    }

    // The argument: an item of a bound list ("Items[2]") or a bound value ("Item.Child"), else the text converted to what the command takes.
    static object? Argument(object target, ICommand command, string argument)
    {
        if ((argument.Contains('[') || argument.Contains('.')) && TryResolve(target, argument, out var item))
            return item;
        var type = command.GetType();
        while (type != null && !(type.IsGenericType && type.GetGenericArguments().Length == 1))
            type = type.BaseType;
        return type == null ? argument : Convert(argument, type.GetGenericArguments()[0]);
    }

    static object? Convert(string text, Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type == typeof(string) || type == typeof(object) ? text
            : type.IsEnum ? Enum.Parse(type, text, true)
            : type == typeof(Guid) ? Guid.Parse(text)
            : type == typeof(DateTime) ? DateTime.Parse(text, CultureInfo.InvariantCulture)
            : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // "A.B[1].C": the object holding the last property, and that property's name.
    static (object Owner, string Name) Owner(object target, string path)
    {
        var dot = path.LastIndexOf('.');
        if (dot < 0)
            return (target, path);
        return TryResolve(target, path[..dot], out var owner) && owner != null
            ? (owner, path[(dot + 1)..])
            : throw new InvalidOperationException($"No '{path}'.");
    }

    static bool TryResolve(object? target, string path, out object? value)
    {
        value = target;
        foreach (var segment in path.Split('.'))
        {
            var bracket = segment.IndexOf('[');
            var name = bracket < 0 ? segment : segment[..bracket];
            var property = value?.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || property.GetIndexParameters().Length > 0)
                return false;
            value = property.GetValue(value);
            if (bracket >= 0)
            {
                var index = int.Parse(segment[(bracket + 1)..segment.IndexOf(']')], CultureInfo.InvariantCulture);
                var items = (value as IEnumerable)?.Cast<object?>().ToList();
                if (items == null || index >= items.Count)
                    return false;
                value = items[index];
            }
        }
        return true;
    }

    // The view models of the views inside the page that have their own (not the items of a bound list).
    static IEnumerable<(Element View, object ViewModel)> Views(Page page)
    {
        var seen = new HashSet<object>(ReferenceEqualityComparer.Instance) { page, page.BindingContext ?? page };
        foreach (var element in Descendants(page, intoItems: false))
            if (element.BindingContext is { } model && !IsSimple(model.GetType()) && seen.Add(model))
                yield return (element, model);
    }

    static IEnumerable<Element> Descendants(Element element, bool intoItems = true)
    {
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
        {
            yield return child;
            if (intoItems || child is not BindableObject b || BindableLayout.GetItemsSource(b) == null)
                foreach (var descendant in Descendants(child, intoItems))
                    yield return descendant;
        }
    }

    // The tabbed, flyout and navigation pages holding the page, nearest first.
    static IEnumerable<Page> Holders(Page? page)
    {
        for (var parent = page?.Parent; parent != null; parent = parent.Parent)
            if (parent is Page holder)
                yield return holder;
    }

    static Page? Leaf(Page? page) => page switch
    {
        NavigationPage { CurrentPage: { } current } => Leaf(current),
        FlyoutPage { Detail: { } detail } => Leaf(detail),
        TabbedPage { CurrentPage: { } tab } => Leaf(tab),
        _ => page,
    };

    static string Stack(Page? page) => page switch
    {
        null => "(none)",
        NavigationPage navigation => string.Join(" > ", navigation.Navigation.NavigationStack.Select(Stack)),
        FlyoutPage flyout => $"{flyout.GetType().Name}[{Stack(flyout.Detail)}]",
        TabbedPage tabs => $"{tabs.GetType().Name}[{Stack(tabs.CurrentPage)}]",
        _ => page.GetType().Name,
    };

    static string? Text(Element element) => element switch
    {
        Label label => label.FormattedText?.ToString() is { Length: > 0 } formatted ? formatted : label.Text,
        Button button => $"[{button.Text}]",
        InputView input => $"[{input.Placeholder}: {input.Text}]",
        _ => null,
    };

    // The view model's values: simple ones as they are, lists as a count and their first items, the
    // app's model objects in short (their simple values, then their lists' counts); services are left
    // out. Its commands are named on one line.
    static void Describe(StringBuilder text, object model, string indent, bool commandsOnly = false)
    {
        var commands = new List<string>();
        foreach (var property in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (property.GetIndexParameters().Length > 0 || property.GetMethod == null)
                continue;
            if (typeof(ICommand).IsAssignableFrom(property.PropertyType))
            {
                commands.Add(property.Name);
                continue;
            }
            if (commandsOnly || typeof(BindableObject).IsAssignableFrom(property.DeclaringType) && property.DeclaringType!.Assembly == typeof(BindableObject).Assembly)
                continue;
            object? value;
            try { value = property.GetValue(model); }
            catch { continue; }
            if (Shown(property.PropertyType, value) is { } shown)
                text.AppendLine($"{indent}{property.Name} = {shown}");
        }
        if (commands.Count > 0)
            text.AppendLine($"{indent}commands: {string.Join(", ", commands)}");
    }

    static string? Shown(Type type, object? value)
    {
        if (IsSimple(type))
            return Format(value);
        if (value is IEnumerable items)
        {
            var list = items.Cast<object?>().ToList();
            return $"{list.Count} item(s)" + (list.Count == 0 ? "" : ": " + string.Join("; ", list.Take(ShownItems).Select(Short)) + (list.Count > ShownItems ? "; …" : ""));
        }
        return value != null && IsModel(value.GetType()) ? Short(value) : null;
    }

    static string Short(object? item)
    {
        if (item == null || IsSimple(item.GetType()))
            return Format(item);
        if (item.GetType().GetMethod(nameof(ToString), System.Type.EmptyTypes)!.DeclaringType != typeof(object))
            return Cut(item.ToString());
        var values = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetIndexParameters().Length == 0 && (IsSimple(p.PropertyType) || typeof(ICollection).IsAssignableFrom(p.PropertyType)))
            .Select(p => (p.Name, Value: Safe(() => p.GetValue(item))))
            .Where(p => p.Value is not null and not "" && !(p.Value is Guid g && g == Guid.Empty))
            .OrderBy(p => p.Value is ICollection)
            .Take(4)
            .Select(p => $"{p.Name}={(p.Value is ICollection list ? $"{list.Count} item(s)" : Format(p.Value))}");
        return "{" + string.Join(", ", values) + "}";
    }

    static object? Safe(Func<object?> read)
    {
        try { return read(); }
        catch { return null; }
    }

    static string Format(object? value) => value switch
    {
        null => "null",
        string s => "\"" + Cut(s) + "\"",
        DateTime d => d.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString() ?? "",
    };

    static string Cut(string? text)
    {
        text = (text ?? "").ReplaceLineEndings(" ");
        return text.Length > 80 ? text[..79] + "…" : text;
    }

    static bool IsSimple(Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
            || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
    }

    // The app's own data (its models), not its services or the framework's objects.
    static bool IsModel(Type type) => type.Namespace?.Contains("Model") == true && !typeof(BindableObject).IsAssignableFrom(type);
}
