using APP_FENROTIA_SignalR.Configurations;
using APP_FENROTIA_SignalR.Services.ComunityToolKit;
using CommunityToolkit.Maui;
using Microsoft.Extensions.Configuration;
using Plugin.FirebasePushNotifications;

namespace APP_FENROTIA_SignalR.Platforms.Android;

public static partial class AppBuilderHelper
{
    /// <summary>
    /// Builds the app: the packages' builder calls, the embedded settings, then the app's own
    /// registrations. Logging comes last, since its sink resolves the HTTP clients and storage.
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .UseMauiMaps()
            .UseFirebasePushNotifications()
            .HandleXamlTest();

        using var settingsStream = typeof(App).Assembly.GetManifestResourceStream("appsettings.json")!;
        builder.Configuration.AddJsonStream(settingsStream);
        var settings = builder.Configuration.GetSection(nameof(Settings)).Get<Settings>() ?? new Settings();

        builder.Services.Configure<Settings>(builder.Configuration.GetSection(nameof(Settings)))
            .AddPages()
            .AddViewModelsAndServices()
            .AddInfrastructure(builder.Configuration)
            .AddOidcClient(settings.OidcConfiguration)
            .AddHttpClients(builder.Configuration)
            .AddLoggingConfiguration(builder.Configuration);

        var app = builder.Build();
        // Connectivity alerts are shown from the start, on any page.
        app.Services.GetRequiredService<IConnectivityService>().Subscribe();
        return app;
    }
}
