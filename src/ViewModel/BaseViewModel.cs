using System.Collections.ObjectModel;
using APP_FENROTIA_SignalR.Views.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace APP_FENROTIA_SignalR.ViewModel
{
    /// <summary>
    /// State and commands shared by the pages: busy flag, the form errors shown in ErrorsView, the
    /// page's alert control and the close label that pops the page.
    /// </summary>
    public partial class BaseViewModel : ObservableObject
    {
        private readonly INavigationRepository _navigationRepository;

        [ObservableProperty]
        private string message;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isErrorsVisible;

        public BaseViewModel(INavigationRepository navigationRepository = null)
        {
            _navigationRepository = navigationRepository ?? new NavigationRepository();
            ClosePopAsyncCommand = new AsyncRelayCommand<object>(_ => _navigationRepository.GoBackAsync());
        }

        public ObservableCollection<ErrorModel> Errors { get; } = new();

        public ErrorsView ErrorsView { get; set; }

        public Alert Alert { get; set; }

        public IAsyncRelayCommand<object> ClosePopAsyncCommand { get; }

        /// <summary>Shows the text in the alert control for the given milliseconds.</summary>
        public async Task ShowAlertMessage(Alert alert, string text, string type, int duration)
        {
            alert.Show(text, type);
            await Task.Delay(duration);
            alert.IsVisible = false;
        }

        protected void ShowErrors(params string[] messages)
        {
            Errors.Clear();
            foreach (var text in messages.Where(m => !string.IsNullOrEmpty(m)))
                Errors.Add(new ErrorModel { ErrorMessage = text });
            IsErrorsVisible = Errors.Count > 0;
        }
    }
}
