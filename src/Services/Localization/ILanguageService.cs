/*
 * Declares the calls that switch the app's language by name.
 */
namespace APP_FENROTIA_SignalR.Services.Localization
{
    public interface ILanguageService
    {
        Task ChangeLanguageAsync(string languageName);
        Task SetLanguageAsync(string language);
    }
}
