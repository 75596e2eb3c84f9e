/*
 * Registers the app's pages, view models, services, infrastructure, logging, OpenID Connect client
 * and named HTTP clients in the dependency container, each method returning the same collection so
 * calls chain. The methods depend on one another: AddHttpClients builds its authenticated handler
 * from the IAuthTokenProvider that AddInfrastructure registers, and AddViewModelsAndServices wires
 * the live notification storage to the singleton NotificationsViewModel. AddLoggingConfiguration
 * builds a provider from whatever is registered before it runs, so its place in the call order
 * decides what the batching sink can resolve.
 */
namespace APP_FENROTIA_SignalR.Extensions
{
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Microsoft.Maui.Storage;
    using Serilog;
    using System;
    using System.IO;

    public static class ServiceRegistrationExtensions
    {
        /// <summary>
        /// Init.
        /// </summary>
        public static IServiceCollection AddPages(this IServiceCollection services)
        {
            // Pages and popups are transient, so every resolution creates a new instance;
            // SecureStorageHelper is the exception, a singleton shared by everything that resolves
            // it.
            _ = services.AddTransient<APP_FENROTIA_SignalR.Views.Pages.BasePage>()
                 .AddTransient<APP_FENROTIA_SignalR.Views.Pages.WelcomePage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation.ActivationPage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Authentication.LoginPage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.AccountRecovery.ChangePasswordPage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.AccountRecovery.OTPVerificationPage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.AccountRecovery.ForgetPasswordPage>()
                .AddTransient<IdentityModel.OidcClient.Browser.IBrowser, APP_FENROTIA_SignalR.Views.Popups.PopupBrowser>()
                .AddSingleton<SecureStorageHelper>()
                .AddTransient<PinPopup>()
                .AddTransient<OtpPopup>()
                .AddTransient<DemandsPopup>()
                .AddTransient<ReclamationPopup>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Dashboard.DashboardPage>()
                .AddTransient<ProfilePage>()
                .AddTransient<ChangePassPage>()
                .AddTransient<EditProfilePage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Reclamation.ReclamationHistoryPage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Common.ReclamationPage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Transactions.TransactionHistoryPage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation.RequestRejectedPage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation.RequestInProgressPage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Authentication.Activation.SuccessActivationPage>()
                .AddTransient<LoadingView>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Map.StationDetailsPopup>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Map.MapPage>()
                .AddTransient<APP_FENROTIA_SignalR.Views.Pages.Map.StationListPage>();
            return services; 
        }

        public static IServiceCollection AddViewModelsAndServices(this IServiceCollection services)
        {
            // NotificationsViewModel is the only singleton view model because the
            // ILiveNotificationStockage factory below receives it; making it transient would give
            // that factory and other consumers different instances.
            _ = services.AddTransient<APP_FENROTIA_SignalR.ViewModel.Authentication.ActivationViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.Authentication.LoginViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.AccountRecovery.ForgetPasswordViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.AccountRecovery.OTPVerificationViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.AccountRecovery.ChangePasswordViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.Profile.ChangePasswordViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.WelcomeViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.Profile.ProfileViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.Profile.EditProfileViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.Reclamation.ReclamationViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.Dashboard.DashboardViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.Transactions.TransactionDetailsViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.BaseViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.Reclamation.ReclamationHistoryViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.Map.MapViewModel>()
                .AddTransient<APP_FENROTIA_SignalR.ViewModel.Map.StationDetailsViewModel>()
                .AddSingleton<APP_FENROTIA_SignalR.ViewModel.NotificationsViewModel>();

            // Repositories and most services are scoped, while EventService, AuthService, the
            // inactivity, lifecycle and SignalR services, modal navigation, language and file
            // services are singletons. ILiveNotificationStockage comes from a factory, so it is
            // created on first request with the singleton NotificationsViewModel and
            // Constants.NotificationHubPath.
            _ = services.AddScoped<IAccountRepository, AccountRepository>()
                .AddScoped<IReclamationRepository, ReclamationRepository>()
                .AddScoped<ITransactionRepository, TransactionRepository>()
                .AddScoped<ITokenService, TokenService>()
                .AddSingleton<EventService>()
                .AddScoped<IIdentityService, IdentityService>()
                .AddScoped<IAccountService, AccountService>()
                .AddScoped<IInvoicingRepository, InvoicingRepository>()
                .AddScoped<IMapProvider, MapProvider>()
                .AddScoped<ITransactionService, TransactionService>()
                .AddScoped<IStationRepository, StationRepository>()
                .AddScoped<IDashboardService, DashboardService>()
                .AddScoped<IPushNotificationService, PushNotificationService>()
                .AddScoped<ICalraraServices, CalraraServices>()
                .AddScoped<APP_FENROTIA_SignalR.Data.Client.IAPPSNTLAPIClient, APP_FENROTIA_SignalR.Data.Client.APPSNTLAPIClient>()
                .AddScoped<ISNTLVehicleRepository, FENROTIAVehicleRepository>()
                .AddScoped<IReactivationRepository, ReactivationRepository>()
                .AddScoped<INavigationRepository, NavigationRepository>()
                .AddScoped<INotificationService, NotificationService>()
                .AddScoped<ISessionManager, SessionManager>()
                .AddSingleton<AuthService>()
                .AddSingleton<InactivityLogoutService>()
                .AddSingleton<AppLifecycleManager>()
                .AddSingleton<WhatsappSignalRService>()
                .AddSingleton<IModalNavigationService, ModalNavigationService>()
                .AddSingleton<ILiveNotificationStockage>(sp => new LiveNotificationStockage(
                    sp.GetRequiredService<APP_FENROTIA_SignalR.ViewModel.NotificationsViewModel>(), Constants.NotificationHubPath))
                .AddSingleton<APP_FENROTIA_SignalR.Services.Localization.ILanguageService, APP_FENROTIA_SignalR.Services.Localization.LanguageService>()
                .AddSingleton<APP_FENROTIA_SignalR.Services.FilePickers.IFilePickerService, APP_FENROTIA_SignalR.Services.FilePickers.FilePickerService>()
                .AddSingleton<APP_FENROTIA_SignalR.Services.FilePickers.DocDownloadService>()
                .AddSingleton<FileHelper>();
            return services;
        }

        public static IServiceCollection AddInfrastructure(this IServiceCollection services, IConfiguration configuration)
        {
            // IAuthTokenProvider is required by the handler factory in AddHttpClients, so
            // GetRequiredService throws there if this method was not called. The
            // BatchingLogEventSink registered here is a separate instance from the one
            // AddLoggingConfiguration constructs for the logger.
            _ = services.AddSingleton<IUserContext, UserContext>()
                .AddSingleton<IAuthenticationStateService, AuthenticationStateService>()
                .AddSingleton<APP_FENROTIA_SignalR.Interfaces.Storage.IStorageService, APP_FENROTIA_SignalR.Services.Storage.StorageService>()
                .AddSingleton<BatchingLogEventSink>()
                .AddScoped<IAccountLocalRepository, AccountDatabaseRepository>()
                .AddScoped<IAccountRemoteRepository, AccountApiRepository>()
                .AddSingleton<ISessionStore, SessionStore>()
                .AddScoped<FirebaseService>()
                .AddScoped<INotificationRepository, NotificationRepository>()
                .AddScoped<IAuthTokenProvider, AuthTokenProvider>()
                .AddSingleton<INetworkObserver, NetworkObserver>()
                .AddSingleton<INetworkService, NetworkService>()
                .AddSingleton<IReclamationService, ReclamationService>()
                .AddSingleton<IReclamationTypeService, ReclamationTypeService>()
                .AddSingleton<IAlertService, AlertService>()
                .AddSingleton<APP_FENROTIA_SignalR.Services.ComunityToolKit.IConnectivityService, APP_FENROTIA_SignalR.Services.ComunityToolKit.ConnectivityService>()
                .AddSingleton<IApplicationModelProvider, ApplicationModelProvider>();
            return services;
        }

        public static IServiceCollection AddLoggingConfiguration(this IServiceCollection services, IConfiguration configuration)
        {
            var section = configuration.GetSection(a.hi.뉱늤());
            // GetValue returns the type's default for a missing key: capacity and period become 0
            // and the level becomes Verbose, the lowest, so the batching sink would accept every
            // event.
            int sinkCapacity = section.GetValue<int>(a.hi.뉱늳());
            int sinkPeriod = section.GetValue<int>(a.hi.뉱늸());
            var level = section.GetValue<Serilog.Events.LogEventLevel>(a.hi.뉱뉬());

            // The file sink writes into this subfolder of the app data directory, so it is created
            // first.
            var logDirectory = Path.Combine(FileSystem.Current.AppDataDirectory, a.hi.뉱닋());
            if (!Directory.Exists(logDirectory)) Directory.CreateDirectory(logDirectory);
            // Serilog settings from configuration are applied first; the level read above limits
            // only the batching sink, not the file sink. That sink gets its own provider built
            // from the registrations made so far: services added after this call cannot be
            // resolved from it, and its singletons are distinct from those of the app's final
            // provider. The Day rolling interval starts a new file each day, with the date
            // inserted into the file name.
            Log.Logger = new LoggerConfiguration()
                .ReadFrom.Configuration(configuration)
                .WriteTo.Sink(new BatchingLogEventSink(services.BuildServiceProvider(), sinkCapacity, sinkPeriod), level)
                .WriteTo.File(Path.Combine(logDirectory, a.hi.뉱늯()), outputTemplate: a.hi.뉱닏(), rollingInterval: Serilog.RollingInterval.Day)
                .CreateLogger();

            // ClearProviders drops any default providers, and AddSerilog with no logger argument
            // forwards ILogger output to the static Log.Logger set above.
            _ = services.AddLogging(builder => builder.ClearProviders().AddSerilog());
            return services;
        }

        public static IServiceCollection AddOidcClient(this IServiceCollection services, APP_FENROTIA_SignalR.Configurations.OidcConfiguration oidcConfiguration)
        {
            // The client is built once and registered as an instance, so its options are fixed at
            // registration. ServerID and ClientSecret pass through Decrypt with the same two
            // arguments, while the other settings are copied as they are. Browser is a
            // PopupBrowser constructed here, not the transient IBrowser registration from
            // AddPages.
            return services.AddSingleton(new IdentityModel.OidcClient.OidcClient(new IdentityModel.OidcClient.OidcClientOptions
            {
                Authority = oidcConfiguration.ServerID.Decrypt(a.hi.뉱늾(), a.hi.뉱늽()),
                ClientId = oidcConfiguration.ClientID,
                ClientSecret = oidcConfiguration.ClientSecret.Decrypt(a.hi.뉱늾(), a.hi.뉱늽()),
                Scope = oidcConfiguration.Scope,
                RedirectUri = oidcConfiguration.RedirectUri,
                PostLogoutRedirectUri = oidcConfiguration.PostLogoutRedirectUri,
                Browser = new APP_FENROTIA_SignalR.Views.Popups.PopupBrowser(),
            }));
        }

        /// <summary>
        /// Init.
        /// </summary>
        public static IServiceCollection AddHttpClients(this IServiceCollection services, IConfiguration configuration)
        {
            // If Decrypt yields null, ?? substitutes an empty string; new Uri("") then throws
            // UriFormatException when a client is first created, not during registration.
            var baseAddress = configuration[a.hi.뉱늣()].Decrypt(a.hi.뉱늾(), a.hi.뉱늽()) ?? string.Empty;
            // A missing key becomes an empty string, handed unchanged to every
            // SecureHttpClientHandler.
            var handlerSetting = configuration[a.hi.뉱닆()] ?? string.Empty;
            // The first named client uses SecureHttpClientHandler alone, with no
            // AuthorizationMessageHandler in its chain.
            _ = services.AddHttpClient(a.hi.뉱뉴(), client => client.BaseAddress = new Uri(baseAddress))
                    .ConfigurePrimaryHttpMessageHandler(() => new SecureHttpClientHandler(handlerSetting));

            // Same base address, but SecureHttpClientHandler is wrapped in
            // AuthorizationMessageHandler with an IAuthTokenProvider resolved from the handler's
            // own scope. That provider instance therefore lives as long as the pooled handler, two
            // minutes by default, rather than per request.
            _ = services.AddHttpClient(a.hi.뉱뉺(), client => client.BaseAddress = new Uri(baseAddress))
                .ConfigurePrimaryHttpMessageHandler(sp =>
                {
                    var tokenProvider = sp.GetRequiredService<IAuthTokenProvider>();
                    return new AuthorizationMessageHandler(new SecureHttpClientHandler(handlerSetting), tokenProvider);
                });

            // APPSNTLClient is a typed client on the authenticated client's registration.
            _ = services.AddHttpClient<APP_FENROTIA_SignalR.Data.Client.IAPPSNTLClient, APP_FENROTIA_SignalR.Data.Client.APPSNTLClient>(a.hi.뉱뉺());

            return services;
        }


    }
}
