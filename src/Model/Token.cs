namespace APP_FENROTIA_SignalR.Model
{
	/// <summary>
	/// The device's push token (set at start) and the keys of the activation request.
	/// </summary>
	public static class Token
	{
		public static string Value { get; set; } = string.Empty;
		public const string Email = "Email";
		public const string CardNumberError = "CardNumber";
		/// <summary>The authenticated client: before sign-in it carries the device token, after it the user's.</summary>
		public static readonly string KeyClient = a.hi.뉱뉺();
		public const string Json = "application/json";
		public const string Register = "api/Activation/Register";
		public const string ValidationError = "{\"type\":\"https://tools.ietf.org/html/rfc9110#section-15.5.1\"";
	}
}
