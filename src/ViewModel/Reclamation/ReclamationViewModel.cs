/*
 * Fills a complaint from user input, attaches a picked file through the complaint service and
 * sends it. Title and description are checked first, with a dialog the user must dismiss. The send
 * runs with the busy flag set and a wait popup built on this view model; its alert reports the
 * result for 2 seconds before the popup closes. On success the service clears the form, and a
 * change notification for Reclamation refreshes its bindings.
 */
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.Services.FilePickers;
using APP_FENROTIA_SignalR.Views.Popups.Profile;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel.Reclamation
{
    /// <summary>
    /// The complaint form: title and description are required, a picked file is attached. While the
    /// complaint is sent, the wait-for-validation popup shows and its alert gives the outcome.
    /// </summary>
    public partial class ReclamationViewModel(IReclamationService reclamationService, IFilePickerService filePickerService) : BaseViewModel
    {
        [ObservableProperty]
        private ReclamationDto reclamation = new();

        [ObservableProperty]
        private string fileName;

        [ObservableProperty]
        private ImageSource selectedImage;

        /// <summary>
        /// Completes when the user dismisses the shell dialog.
        /// </summary>
        public Task ShowAlert(string title, string message) => Shell.Current.DisplayAlert(title, message, AppResources.ok);

        [RelayCommand]
        private async Task PickFileAsync()
        {
            var file = await filePickerService.SelectFileAsync();
            // A null result from the picker changes nothing; otherwise the service receives the
            // file together with this view model.
            if (file != null)
                reclamationService.HandleSelectedFile(file, this);
        }

        [RelayCommand]
        private async Task SendReclamationAsync()
        {
            if (string.IsNullOrWhiteSpace(Reclamation.Title) || string.IsNullOrWhiteSpace(Reclamation.Description))
            {
                await ShowAlert(AppResources.Error, AppResources.RequiredFields);
                return;
            }
            IsBusy = true;
            var popup = new PopupWaitForValidationPage(this);
            // Not awaited, so the send starts while the popup is showing.
            _ = PopupManager.ShowAsync(popup);
            try
            {
                var created = await reclamationService.CreateReclamationAsync(Reclamation);
                if (created)
                {
                    reclamationService.ClearForm(this);
                    // Raised explicitly so that bindings read Reclamation again after the service
                    // has cleared the form.
                    OnPropertyChanged(nameof(Reclamation));
                }
                await ShowAlertMessage(Alert, created ? AppResources.ReclamationSent : AppResources.ReclamationFailed, created ? "success" : "error", 2000);
            }
            finally
            {
                IsBusy = false;
                // Closed in finally, after the 2-second alert, so the popup also goes away when
                // the send throws.
                popup.Close();
            }
        }
    }
}
