/*
 * Popup showing one message passed to its constructor, closed when the okay button is clicked.
 */
using CommunityToolkit.Maui.Views;

namespace APP_FENROTIA_SignalR.Views.Popups;

public partial class MessagePopup : Popup
{
    public MessagePopup(string message)
    {
        InitializeComponent();
        MessageText.Text = message;
    }

    private void OkayPopup_Clicked(object sender, EventArgs e)
    {
        Close();
    }
}
