/*
 * Switches the app's UI language at runtime. ChangeLanguageAsync maps a display name to a language
 * code and skips unknown names and the current language. SetLanguageAsync then stores the choice
 * in preferences and sets the default cultures for new threads. Finally, ReloadShellAsync rebuilds
 * the shell so pages pick up the new culture and navigates back to the previous location.
 */
using APP_FENROTIA_SignalR.Views.Pages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using System.Globalization;
using System.Resources;
using System.Threading.Tasks;

namespace APP_FENROTIA_SignalR.Services.Localization
{
    public class LanguageService : ILanguageService
    {
        public async Task ChangeLanguageAsync(string languageName)
        {
            string languageCode;
            if (languageName == a.hi.닍뉥())
            {
                languageCode = a.hi.닍늷();
            }
            else if (languageName == a.hi.닍늗())
            {
                languageCode = a.hi.뉱늪();
            }
            else if (languageName == a.hi.닍늌())
            {
                languageCode = a.hi.닍뉑();
            }
            else
            {
                languageCode = null;
            }

            // Comparing with the current two-letter code avoids rebuilding the shell when nothing
            // would change.
            if (languageCode == null || languageCode == CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
            {
                return;
            }

            await SetLanguageAsync(languageCode);
            await ReloadShellAsync();
        }

        public async Task SetLanguageAsync(string language)
        {
            // A null or empty code keeps the current culture, but that value is still written to
            // preferences.
            CultureInfo culture = string.IsNullOrEmpty(language)
                ? CultureInfo.CurrentCulture
                : new CultureInfo(language);

            Preferences.Set(a.hi.뉱늦(), language);
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            new ResourceManager(a.hi.닍늛(), typeof(App).Assembly);
        }

        private async Task ReloadShellAsync()
        {
            // The location is captured before the shell is replaced, because afterwards
            // Shell.Current refers to the new shell.
            var location = Shell.Current.CurrentState.Location.ToString();

            // The same kind of shell is rebuilt, so a user outside the main shell stays outside
            // it.
            if (Application.Current.MainPage is AppShell)
            {
                Application.Current.MainPage = new AppShell();
            }
            else
            {
                Application.Current.MainPage = new UnauthenticatedShell();
            }

            await Shell.Current.GoToAsync(a.hi.닍뉽() + location, true);
        }
    }
}
