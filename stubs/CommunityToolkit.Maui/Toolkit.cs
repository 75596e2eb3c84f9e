// Stand-in for CommunityToolkit.Maui (not served by the registry): the popup, its closed event,
// ShowPopupAsync and the status bar behavior, with only the members the app calls. A shown popup
// stays in PopupExtensions.OpenPopups (where a driver can reach it) until it is closed, and
// ShowPopupAsync completes when it closes.
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum StatusBarStyle { DarkContent }

    public class PopupClosedEventArgs : EventArgs { }
}

namespace CommunityToolkit.Maui.Behaviors
{
    public class StatusBarBehavior : Behavior<Page>
    {
        public static readonly BindableProperty StatusBarColorProperty = BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Black);
        public static readonly BindableProperty StatusBarStyleProperty = BindableProperty.Create(nameof(StatusBarStyle), typeof(StatusBarStyle), typeof(StatusBarBehavior));

        public Color StatusBarColor { get => (Color)GetValue(StatusBarColorProperty); set => SetValue(StatusBarColorProperty, value); }
        public StatusBarStyle StatusBarStyle { get => (StatusBarStyle)GetValue(StatusBarStyleProperty); set => SetValue(StatusBarStyleProperty, value); }
    }
}

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        TaskCompletionSource<object?>? _shown;

        public Color Color { get; set; } = Colors.White;
        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;
        public event EventHandler<PopupClosedEventArgs>? Closed;

        internal Task<object?> Open()
        {
            _shown = new();
            PopupExtensions.Open.Add(this);
            return _shown.Task;
        }

        public void Close(object? result = null)
        {
            if (!PopupExtensions.Open.Remove(this)) throw new ObjectDisposedException(GetType().Name, "The popup is not open.");
            Closed?.Invoke(this, new PopupClosedEventArgs());
            _shown?.TrySetResult(result);
        }

        public Task CloseAsync(object? result = null, CancellationToken token = default)
        {
            Close(result);
            return Task.CompletedTask;
        }
    }

    public static class PopupExtensions
    {
        internal static readonly List<Popup> Open = new();

        /// <summary>The popups on the screen, the newest last.</summary>
        public static IReadOnlyList<Popup> OpenPopups => Open;

        public static Task<object?> ShowPopupAsync(this Page page, Popup popup, CancellationToken token = default) => popup.Open();
    }
}
