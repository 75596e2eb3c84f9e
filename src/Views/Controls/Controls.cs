/*
 * Builds small views in code rather than XAML, each composing stock MAUI controls. Each view's
 * inner controls bind to its own bindable properties, with the view itself as the binding source,
 * or are written by a Show call. Values come in through those properties, two-way for the entry
 * text, and clicks go out as events. The status badge finds an enum value's Description attribute
 * by reflection and falls back to the value's name.
 */
using APP_FENROTIA_SignalR.Resources.Strings;
using System.ComponentModel;
using System.Reflection;

namespace APP_FENROTIA_SignalR.Views.Controls;

/// <summary>The spinner the pages show while busy.</summary>
public class BusyIndicator : ActivityIndicator
{
    /// <summary>
    /// The spinner runs from construction, and this class never sets IsRunning back to false.
    /// </summary>
    public BusyIndicator() => IsRunning = true;
}

/// <summary>The loading view the start registers; nothing shows it yet.</summary>
public class LoadingView : ContentView { }

/// <summary>A labelled entry with its error text below.</summary>
public class EntryControl : ContentView
{
    /// <summary>
    /// The default mode is TwoWay, so a page that binds EntryText without naming a mode still gets
    /// the user's typing back.
    /// </summary>
    public static readonly BindableProperty EntryTextProperty = BindableProperty.Create(nameof(EntryText), typeof(string), typeof(EntryControl), null, BindingMode.TwoWay);
    public static readonly BindableProperty ErrorLabelTextProperty = BindableProperty.Create(nameof(ErrorLabelText), typeof(string), typeof(EntryControl));
    public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(nameof(LabelText), typeof(string), typeof(EntryControl));
    public static readonly BindableProperty PlaceholderEntryProperty = BindableProperty.Create(nameof(PlaceholderEntry), typeof(string), typeof(EntryControl));

    public EntryControl()
    {
        var label = new Label { FontSize = 14 };
        // Because the source is this, the inner bindings read this control's properties rather
        // than the inherited binding context, which is the page's view model.
        label.SetBinding(Label.TextProperty, new Binding(nameof(LabelText), source: this));
        var entry = new Entry();
        entry.SetBinding(Entry.TextProperty, new Binding(nameof(EntryText), BindingMode.TwoWay, source: this));
        entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(PlaceholderEntry), source: this));
        var error = new Label { FontSize = 12, TextColor = Colors.Red };
        error.SetBinding(Label.TextProperty, new Binding(nameof(ErrorLabelText), source: this));
        Content = new VerticalStackLayout { Spacing = 4, Children = { label, entry, error } };
    }

    public string EntryText { get => (string)GetValue(EntryTextProperty); set => SetValue(EntryTextProperty, value); }
    public string ErrorLabelText { get => (string)GetValue(ErrorLabelTextProperty); set => SetValue(ErrorLabelTextProperty, value); }
    public string LabelText { get => (string)GetValue(LabelTextProperty); set => SetValue(LabelTextProperty, value); }
    public string PlaceholderEntry { get => (string)GetValue(PlaceholderEntryProperty); set => SetValue(PlaceholderEntryProperty, value); }
}

/// <summary>A message banner: red for "error", green otherwise.</summary>
public class Alert : ContentView
{
    private readonly Label _label = new() { TextColor = Colors.White, Padding = 10 };

    public Alert() => Content = _label;

    public void Show(string text, string type)
    {
        _label.Text = text;
        // Only the exact, case-sensitive string "error" gives red; any other type, null included,
        // gives green.
        BackgroundColor = type == "error" ? Color.FromArgb("#F8285A") : Color.FromArgb("#17C653");
        IsVisible = true;
    }
}

/// <summary>The map and list switch above the station pages.</summary>
public class NavBarView : ContentView
{
    /// <summary>
    /// The default is true, so the map button starts selected. The change callback fires only when
    /// the value changes, which is why the constructor also calls Select(true).
    /// </summary>
    public static readonly BindableProperty IsCarteSelectedProperty = BindableProperty.Create(nameof(IsCarteSelected), typeof(bool), typeof(NavBarView), true,
        propertyChanged: (bindable, _, value) => ((NavBarView)bindable).Select((bool)value));

    public NavBarView()
    {
        // Clicks only raise the events and do not change IsCarteSelected, so the highlight moves
        // only when that property is set.
        CarteButton.Clicked += (_, e) => CarteSelected?.Invoke(this, e);
        ListeButton.Clicked += (_, e) => ListeSelected?.Invoke(this, e);
        Content = new Grid { ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(), new ColumnDefinition()), Children = { CarteButton, ListeButton } };
        Grid.SetColumn(ListeButton, 1);
        Select(true);
    }

    /// <summary>
    /// Auto-property initializers run before the constructor body, so both buttons already exist
    /// when the constructor wires their Clicked events.
    /// </summary>
    public Button CarteButton { get; } = new() { Text = AppResources.MapTitle };
    public Button ListeButton { get; } = new() { Text = AppResources.List };

    public event EventHandler CarteSelected;
    public event EventHandler ListeSelected;

    public bool IsCarteSelected { get => (bool)GetValue(IsCarteSelectedProperty); set => SetValue(IsCarteSelectedProperty, value); }

    private void Select(bool carte)
    {
        CarteButton.Opacity = carte ? 1 : 0.5;
        ListeButton.Opacity = carte ? 0.5 : 1;
    }
}

/// <summary>Shows an enum status by its Description text.</summary>
public class StatusBadge : ContentView
{
    /// <summary>
    /// The change callback does all the work, so with the default null nothing is shown until a
    /// value is set.
    /// </summary>
    public static readonly BindableProperty StatusValueProperty = BindableProperty.Create(nameof(StatusValue), typeof(object), typeof(StatusBadge),
        propertyChanged: (bindable, _, value) => ((StatusBadge)bindable).Show(value));

    private readonly Label _label = new() { FontSize = 12, TextColor = Colors.White, Padding = new Thickness(8, 2) };

    public StatusBadge() => Content = _label;

    public object StatusValue { get => GetValue(StatusValueProperty); set => SetValue(StatusValueProperty, value); }

    private void Show(object value)
    {
        // For an enum, the text is its field's Description attribute if it has one, else the name.
        // A combined or undefined value has no field of that name, so GetField gives null and
        // ToString is used. A non-enum value uses ToString, and null gives null text.
        _label.Text = value is Enum status
            ? status.GetType().GetField(status.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? status.ToString()
            : value?.ToString();
        // Only ReclamationStatus.Closed and TransactionStatus.approuvee give green, and only
        // annulee gives red. Every other value, including null and other enums, gets yellow.
        BackgroundColor = value switch
        {
            ReclamationStatus.Closed or TransactionStatus.approuvee => Color.FromArgb("#17C653"),
            TransactionStatus.annulee => Color.FromArgb("#F8285A"),
            _ => Color.FromArgb("#F6C000"),
        };
    }
}

public class TransactionStatusBadge : StatusBadge { }
