using Android.StandIn;
using APP_FENROTIA_SignalR.Views.Pages;
using CommunityToolkit.Maui.Views;
using Xunit;

namespace APP_FENROTIA_SignalR.Tests;

public class SignInTests
{
    [Fact]
    public void AnApprovedAccountOfThisDeviceSignsInAndOpensTheSignedInShell()
    {
        var account = Device.SignedIn();

        Assert.True(App.LoginEstaLogado);
        Assert.Equal(account.Id.ToString(), App.IdUsuario);
        Assert.NotNull(Microsoft.Maui.Storage.SecureStorage.GetAsync(AppLocalStorage.AccessToken).Result);
        Assert.Empty(PopupExtensions.OpenPopups);
    }
}
