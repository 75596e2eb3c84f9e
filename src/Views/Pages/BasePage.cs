/*
 * Base page that mirrors its layout for right-to-left cultures and hides the navigation bar of any
 * enclosing navigation page.
 */
using Microsoft.Maui.Controls;

namespace APP_FENROTIA_SignalR.Views.Pages
{
    public class BasePage : ContentPage
    {
        public BasePage()
        {
            this.FlowDirection = System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            NavigationPage.SetHasNavigationBar(this, false); // Hide the system navigation bar ------
        }
    }
}
