/*
 * Shows a sign-in page inside a CommunityToolkit pop-up and turns what happens there into a
 * BrowserResult for the OidcClient library. InvokeAsync builds a WebView, a close label and the
 * pop-up, then wires them to a SignInSession that holds the TaskCompletionSource the caller
 * awaits. A matching navigation completes it with Success and closes the pop-up. A tap on the
 * close label or a caller cancel also closes the pop-up, and the Closed handler then reports
 * UserCancel if nothing completed first. The _isClosing flag and the token source are shared by
 * these handlers so that a close is neither repeated nor reported twice.
 */
using CommunityToolkit.Maui.Views;
using IdentityModel.OidcClient.Browser;

namespace APP_FENROTIA_SignalR.Views.Popups;

public class PopupBrowser : IBrowser
{
    bool _isClosing = false;
    /// <summary>
    /// Created anew on each InvokeAsync call and cancelled only by OnPopupClosed, so its cancelled
    /// state records that this pop-up's close has already been handled.
    /// </summary>
    CancellationTokenSource _cancellationTokenSource;
    private CommunityToolkit.Maui.Views.Popup _popup;
    /// <summary>
    /// Holds one sign-in attempt's close label and completion source; its methods are the command
    /// and event targets wired up in InvokeAsync.
    /// </summary>
    private sealed class SignInSession
    {
        public Microsoft.Maui.Controls.Label CloseLabel;
        /// <summary>
		/// Task completion source signaled when sign in has completed
		/// </summary>
        public TaskCompletionSource<BrowserResult> Completion;
        public PopupBrowser Owner;
        
        internal async void OnCloseTapped()
        {
            await Owner.FlashLabelAsync(CloseLabel);
        }
        
        internal void OnPopupClosed(object sender, CommunityToolkit.Maui.Core.PopupClosedEventArgs e)
        {
            // The first close cancels the token source, so any later Closed event skips this
            // block. After a success, Completion is already done, so the UserCancel result is not
            // set.
            if (Owner._cancellationTokenSource.IsCancellationRequested is false)
            {
                Owner._cancellationTokenSource.Cancel();

                if (Completion.Task.IsCompleted is false)
                {
                    Completion.SetResult(new BrowserResult
                    {
                        ResultType = BrowserResultType.UserCancel,
                    });
                }
            }
        }
        
        internal void OnNavigating(object sender, Microsoft.Maui.Controls.WebNavigatingEventArgs e)
        {
            // Only URLs starting with either of these two prefixes are intercepted, and the full
            // URL becomes the Response the OIDC client parses; any other URL loads normally.
            if (e.Url.StartsWith(a.hi.닁늤()) || e.Url.StartsWith(a.hi.닁늳()))
            {
                // Set before closing so that a tap on the close label during shutdown does not
                // call Close again.
                Owner._isClosing = true;
                Completion.TrySetResult(new BrowserResult
                {
                    Response = e.Url,
                    ResultType = BrowserResultType.Success,
                });

                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(Owner.ClosePopup);

                // Cancelling stops the WebView from loading the matched URL.
                e.Cancel = true;
            }
        }
    }
    
    

    public async Task<BrowserResult> InvokeAsync(BrowserOptions options, 
        CancellationToken cancellationToken = default)
    {
        try
        {
            _cancellationTokenSource = new();

            SignInSession session = new ();
            
            session.Completion = new ();
            
            session.Owner = this;


            Microsoft.Maui.Controls.WebView webview = new Microsoft.Maui.Controls.WebView
            {
                BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                Source = options.StartUrl,
                MinimumHeightRequest = 450, // minimum height
                MinimumWidthRequest = 300, // minimum width
                VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand,
                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand,
            };
            

            // The style is looked up by key in the application resources; a missing key throws and
            // ends up in the catch below.
            session.CloseLabel = new Microsoft.Maui.Controls.Label()
            {
                Style = (Microsoft.Maui.Controls.Style)Microsoft.Maui.Controls.Application.Current.Resources[a.hi.뉔늧()]
            };
            
            var clickEvent = new Microsoft.Maui.Controls.TapGestureRecognizer
            {
                Command = new Microsoft.Maui.Controls.Command(session.OnCloseTapped),
                CommandParameter = session.CloseLabel
            };
            session.CloseLabel.GestureRecognizers.Add(clickEvent);

            Microsoft.Maui.Controls.StackLayout layout = new ()
            {
                Children = { session.CloseLabel, webview },
                Padding = 10,
                Spacing = 10
            };

            Microsoft.Maui.Controls.Frame frame = new ()
            {
                Margin = 5,
                Content = layout,
                BorderColor = Microsoft.Maui.Graphics.Colors.AliceBlue,
                CornerRadius = 16,
                Padding = 5, // spacing inside
                HasShadow = false,
                BackgroundColor = Microsoft.Maui.Graphics.Colors.White,
                VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand,
                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand,
            };


            _popup = new ()
            {
                Color = Microsoft.Maui.Graphics.Colors.Transparent,
                Content = new Microsoft.Maui.Controls.Frame()
                {
                    Padding = 10,
                    BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                    BorderColor = Microsoft.Maui.Graphics.Colors.Transparent,
                    Content = frame
                },
            };
            
            // These handlers must be attached before the pop-up is shown, or an early navigation
            // or close would never complete the session.
            _popup.Closed += session.OnPopupClosed;
            webview.Navigating += session.OnNavigating;

            // A cancel from the caller closes the pop-up, which reports UserCancel.
            using var registration = cancellationToken.Register(() => Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(ClosePopup));
            await Microsoft.Maui.Controls.Shell.Current.ShowPopupAsync(_popup);

            return await session.Completion.Task;
        }
        catch (Exception ex)
        {
            // Any exception while building or showing the pop-up, such as a missing style key or
            // no current Shell, is returned as UnknownError carrying its message instead of being
            // thrown to the caller.
            return new BrowserResult { Error = ex.Message, ResultType = BrowserResultType.UnknownError };
        }
    }

    /// <summary>
    /// Gives tap feedback by turning the label red for 50 ms and then light gray. It closes the
    /// pop-up only while _isClosing is false, so a tap after a matched navigation does not close it
    /// a second time.
    /// </summary>
    private async Task FlashLabelAsync(Microsoft.Maui.Controls.Label label)
    {
        label.TextColor = Microsoft.Maui.Graphics.Colors.Red;
        
        await Task.Delay(50);

        label.TextColor = Microsoft.Maui.Graphics.Colors.LightGray;

        if (_isClosing == false)
        {
            _isClosing = true;
            _popup.Close();
            _isClosing = false;
        }
    }

    /// <summary>
    /// Runs on the main thread after a matched navigation or a caller cancel, and clears _isClosing
    /// so the flag does not stay set once the pop-up has closed.
    /// </summary>
    private async void ClosePopup()
    {
        _popup.Close();
        _isClosing = false;
    }
}
