/*
 * Drives a four-box one-time code entry screen. Typing in a box moves focus to the next one, and
 * clearing a box moves focus back to the previous one. Filling the last box submits the code
 * automatically, as the button handler would. Submitting joins the four boxes into the view
 * model's Code. It then runs the reactivation command or the verification command, depending on
 * the view model's Status.
 */
using APP_FENROTIA_SignalR.ViewModel.AccountRecovery;

namespace APP_FENROTIA_SignalR.Views.Pages.AccountRecovery;

public partial class OTPVerificationPage : BasePage
{
    protected readonly OTPVerificationViewModel _viewmodel;
    private string _email { get; set; }
    
    public OTPVerificationPage(OTPVerificationViewModel vm)
    {
        InitializeComponent();
        _viewmodel = vm;
        BindingContext = _viewmodel;

        // Hands the page's alert control to the view model so its alert messages appear on this
        // page.
        _viewmodel.Alert = AlertControl;
    }
    
    /// <summary>
    /// The first box has no previous box to fall back to, so clearing it leaves focus where it is.
    /// </summary>
    private void Entry1_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!string.IsNullOrEmpty(Entry1.Text))
        {
            Entry2.Focus();
        }
    }

    private void Entry2_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!string.IsNullOrEmpty(Entry2.Text))
        {
            Entry3.Focus();
        }
        else
        {
            Entry1.Focus();
        }
    }

    private void Entry3_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!string.IsNullOrEmpty(Entry3.Text))
        {
            Entry4.Focus();
        }
        else
        {
            Entry2.Focus();
        }
    }

    private void Entry4_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (string.IsNullOrEmpty(Entry4.Text))
        {
            Entry3.Focus();
        }
        else
        {
            CheckCode_Clicked(sender, e);
        }
    }
    
    private async void CheckCode_Clicked(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(Entry1.Text) && !string.IsNullOrEmpty(Entry2.Text) && !string.IsNullOrEmpty(Entry3.Text) && !string.IsNullOrEmpty(Entry4.Text))
        {
            // Boxes holding "1", "2", "3", "4" give "1234".
            string code = Entry1.Text + Entry2.Text + Entry3.Text + Entry4.Text;
            _viewmodel.Code = code;
            if (_viewmodel.Status == ReactivationStatus.Reactivation.ToString())
            {
                // When CanExecute returns false, nothing is sent and no message is shown.
                if(_viewmodel.ReactivationOtpAsyncCommand.CanExecute(null))
                    _viewmodel.ReactivationOtpAsyncCommand.Execute(null);
            }
            else
            {
                if(_viewmodel.VerifyCodeCommand.CanExecute(null))
                    _viewmodel.VerifyCodeCommand.Execute(null);
            }
        }
        else
        {
            // This is reached when any of the four boxes is empty.
            await _viewmodel.ShowAlertMessage(_viewmodel.Alert, APP_FENROTIA_SignalR.Resources.Strings.AppResources.fillAllFields, "error", 4000);
                      
        }
    }
}
