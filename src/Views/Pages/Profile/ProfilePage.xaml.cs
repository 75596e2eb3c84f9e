/*
 * Shows the user's profile, reloading the user data and the app version label each time the page
 * appears. The four tap handlers follow one pattern: check a shared busy flag, play a short press
 * animation, and run the matching view model command if CanExecute allows it. The flag stays set
 * from the start of the animation until the command call returns, so further taps in that window
 * are ignored.
 */
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.ViewModel.Profile;
using APP_FENROTIA_SignalR.Views.Pages;

namespace APP_FENROTIA_SignalR.Views.Pages.Profile
{
	public partial class ProfilePage : BasePage
	{
		private readonly ProfileViewModel _viewModel;
		/// <summary>
		/// One flag is shared by all four handlers, so while one action runs, a tap on any other
		/// action is ignored too.
		/// </summary>
		private bool _isNavigating = false; // Anti-spam flag

		public ProfilePage(ProfileViewModel viewModel)
		{
			InitializeComponent();
			_viewModel = viewModel;
			BindingContext = _viewModel;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			await _viewModel.LoadUserDataAsync();
			// Built after the data load completes: the localized prefix, a space, then the version
			// reported by AppInfo.
			VersionLabel.Text = AppResources.Version + " " + Microsoft.Maui.ApplicationModel.AppInfo.Current.Version;
		}

		private async void OnEditProfileTapped(object sender, EventArgs e)
		{
			if (_isNavigating) return;
			_isNavigating = true;

			await AnimateTapAsync(sender);

			if (_viewModel.EditProfileCommand.CanExecute(null))
			{
				// Attendre la fin de la navigation pour redébloquer
				await _viewModel.EditProfileCommand.ExecuteAsync(null);
			}

			_isNavigating = false;
		}

		private async void OnChangePasswordTapped(object sender, EventArgs e)
		{
			if (_isNavigating) return;
			_isNavigating = true;

			await AnimateTapAsync(sender);

			if (_viewModel.ChangePasswordCommand.CanExecute(null))
			{
				await _viewModel.ChangePasswordCommand.ExecuteAsync(null);
			}
			_isNavigating = false;
		}

		/// <summary>
		/// Only HorizontalStackLayout senders animate, shrinking to 95% and back in two 100 ms
		/// steps; other senders skip straight to the command.
		/// </summary>
		private async Task AnimateTapAsync(object sender)
		{
			// Animation (Scale Down -> Up)
			if (sender is Microsoft.Maui.Controls.HorizontalStackLayout layout)
			{
				await layout.ScaleTo(0.95, 100, Microsoft.Maui.Easing.Linear);
				await layout.ScaleTo(1, 100, Microsoft.Maui.Easing.Linear);
			}
		}

		private async void OnDeleteAccountTapped(object sender, EventArgs e)
		{
			if (_isNavigating) return;
			_isNavigating = true;

			await AnimateTapAsync(sender);

			if (_viewModel.DeleteAccountCommand.CanExecute(null))
			{
				await _viewModel.DeleteAccountCommand.ExecuteAsync(null);
			}
			_isNavigating = false;
		}

		private async void OnLogoutTapped(object sender, EventArgs e)
		{
			if (_isNavigating) return;
			_isNavigating = true;

			await AnimateTapAsync(sender);

			if (_viewModel.LogoutCommand.CanExecute(null))
			{
				// Unlike the other handlers, this calls Execute without awaiting it, so the flag
				// is cleared as soon as Execute returns, not when any asynchronous work it starts
				// has finished.
				_viewModel.LogoutCommand.Execute(null);
			}
			_isNavigating = false;
		}
		
	}
}
