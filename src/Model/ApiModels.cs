/*
 * Defines the request and response shapes exchanged with the backend, plus one bindable form model
 * for the password screens. Most are plain property bags that Newtonsoft.Json fills or writes by
 * property name. BaseResponse<T> adds a resource key and a typed payload, and AccountService turns
 * it into the simpler ApiResponse the view models read. FormModel is the only observable type
 * here: its generated properties raise change notifications for the page's bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace APP_FENROTIA_SignalR.Model
{
	public class ApiResponse
	{
		public bool Success { get; set; }
		public string Message { get; set; }
	}

	public class BaseResponse<T>
	{
		public bool Success { get; set; }
		public string Message { get; set; }
		/// <summary>
		/// AccountService looks this key up in AppResources first and falls back to Message when no
		/// resource matches it.
		/// </summary>
		public string MessageKey { get; set; }
		public T Data { get; set; }
	}

	public class ValidationErrorResponse
	{
		public Dictionary<string, string[]> Errors { get; set; }
	}

	public class ActivationResponse
	{
		public ActivationStatus Status { get; set; }
		public string Message { get; set; }
	}

	public class ActivationModel
	{
		public string Prenom { get; set; }
		public string Nom { get; set; }
		public string Email { get; set; }
		public string Phone { get; set; }
		public string CardNumber { get; set; }
		public string Immatriculation { get; set; }
	}

	public class ErrorModel
	{
		public string ErrorMessage { get; set; }
	}

	/// <summary>A form's fields with one error text per field, bound as ErrorMessages[Field].</summary>
	public partial class FormModel : ObservableObject
	{
		/// <summary>
		/// The toolkit generates a public ErrorMessages property from this field; only assigning a
		/// new dictionary raises PropertyChanged, since editing the dictionary in place notifies
		/// nothing, so ChangePasswordViewModel replaces it whole.
		/// </summary>
		[ObservableProperty]
		private Dictionary<string, string> errorMessages = new();

		[ObservableProperty]
		private string email;

		[ObservableProperty]
		private string password;

		[ObservableProperty]
		private string confirmPassword;
	}

	public class UpdatePasswordRequest
	{
		public string CurrentPassword { get; set; }
		public string NewPassword { get; set; }
		public string ConfirmPassword { get; set; }
	}

	public class UpdateUserProfileRequest
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
		public string Phone { get; set; }
	}

	public class UserProfile
	{
		public int Id { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
		public string Phone { get; set; }
		public string CardNumber { get; set; }
	}

	public class OTPValidationRequest
	{
		public string CardNumber { get; set; }
		/// <summary>
		/// Held as an int, so a code entered as "012345" becomes 12345.
		/// </summary>
		public int Otp { get; set; }
	}

	public class ReactivationRequest
	{
		public string Imei { get; set; }
		public string CardNumber { get; set; }
		public string AppToken { get; set; }
	}

	public enum ReactivationStatus
	{
		Recovery,
		Reactivation,
	}

	public class NotificationSoldeResponse
	{
		public int Solde { get; set; }
	}

	public class NotificationModel
	{
		public string Id { get; set; }
		public string Title { get; set; }
		public string Body { get; set; }
	}

	public class LanguageItem
	{
		public string Name { get; set; }
		public string Flag { get; set; }
	}
}
