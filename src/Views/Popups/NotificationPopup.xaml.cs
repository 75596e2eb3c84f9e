/*
 * Popup that shows a notification's title and body, read from a key-value dictionary, and closes
 * when tapped.
 */
using CommunityToolkit.Maui.Views;
using System.Collections.Generic;

namespace APP_FENROTIA_SignalR.Views.Popups;

public partial class NotificationPopup : Popup
{
    public NotificationPopup(IDictionary<string, object> notification)
	{
		InitializeComponent();
        // A missing key leaves the label's text unchanged, and a null value clears it.
        if (notification.TryGetValue("title", out var title))
        {
            NotificationTitle.Text = title?.ToString();
        }

        if (notification.TryGetValue("body", out var body))
        {
            NotificationBody.Text = body?.ToString();
        }
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        Close();
    }
}
