/*
 * Goes back one page by popping the current Shell navigation stack; it keeps no state.
 */
namespace APP_FENROTIA_SignalR.Repositories
{
    public class NavigationRepository : INavigationRepository
    {
        public async Task GoBackAsync()
        {
            await Shell.Current.Navigation.PopAsync();
        }

        public NavigationRepository()
        {
        }
    }
}
