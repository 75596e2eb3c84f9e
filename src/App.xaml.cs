/*
 * Sets up the application shell and reacts to lifecycle events using services passed into the
 * constructor. At construction it initializes authentication, then shows onboarding on the first
 * run or the unauthenticated shell otherwise. On start it registers the WhatsApp SignalR handlers
 * and either shows a blocked-access page or requests notification permission, registering for push
 * when authorized so incoming data opens a request modal. OnSleep records when a logged-in session
 * went to the background, and OnResume uses that timestamp to log out once the configured number
 * of minutes has passed.
 */
using APP_FENROTIA_SignalR.Interfaces.Auth;
using APP_FENROTIA_SignalR.Interfaces.Notification;
using APP_FENROTIA_SignalR.Interfaces.Signalr;
using APP_FENROTIA_SignalR.Interfaces.Storage;
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Resources.Strings;
using APP_FENROTIA_SignalR.Services;
using APP_FENROTIA_SignalR.Views.Controls;
using APP_FENROTIA_SignalR.Views.Pages;
using Microsoft.Extensions.Options;
using Plugin.FirebasePushNotifications;
using Serilog;
using IdentityModel.OidcClient;


namespace APP_FENROTIA_SignalR;

public partial class App : Application
{
    #region Variáveis estáticas
    public static string NomeUsuario { get; set; }
    public static string SenhaUsuario { get; set; }
    public static string IdUsuario { get; set; }
    public static string Permissao { get; set; }
    /// <summary>
    /// OnSleep and OnResume read this flag; OnResume clears it after a timed-out logout.
    /// </summary>
    public static bool LoginEstaLogado { get; set; } = false;
    public static string FotoUsuario { get; set; } = string.Empty;
    #endregion

    /// <summary>
    /// Marca quando o app foi colocado em segundo plano.
    /// Usado como fallback em Android para disparar o logout em background.
    /// </summary>
    private DateTime? _backgroundSince;

    private readonly AuthService _authService;
    private readonly IStorageService _storageService;
    private readonly InactivityLogoutService _inactivityLogoutService;
    protected readonly IFirebasePushNotification _pushNotification;
    protected readonly INotificationPermissions _notificationPermissions;
    private readonly AppLifecycleManager _lifecycleManager;
    private readonly IModalNavigationService _modalNavigationService;
    /// <summary>
    /// Supplies LogoutAfterMinutes, the background time limit checked in OnResume.
    /// </summary>
    private readonly Configurations.Settings _appSettings;
    private readonly WhatsappSignalRService _whatsappSignalRService;

    public App(AuthService authService, IStorageService storageService, InactivityLogoutService inactivityLogoutService,
        IFirebasePushNotification pushNotification, INotificationPermissions notificationPermissions,
        AppLifecycleManager lifecycleManager, WhatsappSignalRService whatsappSignalRService,
        IModalNavigationService modalNavigationService, IOptions<Configurations.Settings> appSettings)
    {
        InitializeComponent();
        // Forces the light theme whatever the device setting is.
        Current!.UserAppTheme = AppTheme.Light;
        _authService = authService;
        _storageService = storageService;
        _inactivityLogoutService = inactivityLogoutService;
        _pushNotification = pushNotification;
        _notificationPermissions = notificationPermissions;
        _lifecycleManager = lifecycleManager;
        _whatsappSignalRService = whatsappSignalRService;
        _modalNavigationService = modalNavigationService;
        _appSettings = appSettings.Value;

        // Because SetInitialPage is async void, the constructor returns before MainPage is
        // assigned; the page appears only after InitializeAsync completes.
        SetInitialPage();
    }

    /// <summary>
    /// Esta função verifica qual página deve ser exibida inicialmente conforme parâmetros
    /// pré-configurados no armazenamento local do aparelho.
    /// Onboarding - Página de Login
    /// </summary>
    private async void SetInitialPage()
    {
        #region Registro de exceções não tratadas
        // Any exception that reaches the app domain unhandled is logged here.
        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
        {
            if (e.ExceptionObject is Exception ex)
                Log.Error(ex, AppResources.ErrorStateApp);
        };
        #endregion
        {
            //Carregando parâmetro que registra se é a primeira vez que o aplicativo está sendo executado pelo
            //dispositivo móvel.
            string flagFirstTime = _storageService.GetPreference(AppLocalStorage.UsuarioLogadoFirstTime, AppLocalStorage.UsuarioLogadoFirstTime_Default);

            // Authentication is initialized before the first page is chosen, so it is ready when
            // that page appears.
            await _authService.InitializeAsync(flagFirstTime);

            //Verificando se o LocalStorage do dispositivo está marcado como primeira vez que a 
            //aplicação está sendo executada.
            if (_storageService.GetPreference(AppLocalStorage.UsuarioLogadoIsFirstTime, true))
            {
                // Writing false here means later launches skip onboarding and go straight to the
                // UnauthenticatedShell.
                _storageService.SavePreference(AppLocalStorage.UsuarioLogadoIsFirstTime, false);
                MainPage = new OnBoardingPage();
            }
            else
                MainPage = new UnauthenticatedShell();
        }
    }
    
    /// <summary>
    /// Trata os dados recebidos em uma notificação push do FCM e abre o modal
    /// da requisição correspondente.
    /// </summary>
    private void OnCustomDataReceived(object? sender, FirebasePushNotificationDataEventArgs e)
    {
        try
        {
            // Usamos TryGetValue para evitar exceções se as chaves estiverem faltando ou nomeadas de forma diferente
            string reqId = (e.Data.TryGetValue("RequisicaoId", out var id) && id is string idStr) ? idStr : "-1";
            string reqStatus = (e.Data.TryGetValue("Status", out var status) && status is string statusStr) ? statusStr : "C";

            if (string.IsNullOrEmpty(reqStatus))
                return;

            // The request id and status are passed as they are; the modal service decides what to
            // show.
            _modalNavigationService.ShowMessageModalAsync(reqId, reqStatus);
        }
        catch (Exception ex)
        {
            Log.Error(ex, AppResources.ErrorProcessPushNotification);
        }
    }

    #region Ações quando o aplicativo está sendo iniciado
    protected override async void OnStart()
    {
        try
        {
            _whatsappSignalRService.RegisterGlobalHandlers();

            // When access is blocked, a red page replaces MainPage and the return skips
            // notification setup entirely.
            if (_lifecycleManager.IsAppBlocked())
            {
                MainPage = new ContentPage
                {
                    Background = Colors.Red,
                    Content = new Label
                    {
                        FontSize = 24,
                        TextColor = Colors.Yellow,
                        FontFamily = "OpenSansSemibold",
                        Text = "Acesso bloqueado",
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center
                    }
                };
                return;
            }

            await _notificationPermissions.RequestPermissionAsync();
            // The device registers for push only if the user grants permission; otherwise no token
            // is stored and no handler is attached.
            if (await _notificationPermissions.GetAuthorizationStatusAsync() == Plugin.FirebasePushNotifications.Model.AuthorizationStatus.Authorized)
            {
                await _pushNotification.RegisterForPushNotificationsAsync();
                // Keeps the FCM token in the shared Model.Token.Value.
                Model.Token.Value = _pushNotification.Token;
                _pushNotification.NotificationReceived += OnCustomDataReceived;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, AppResources.ErrorLoadingConfiguration);
        }
    }
    #endregion
    #region Ações quando o aplicativo está ficando em segundo plano
    protected override void OnSleep()
    {
        base.OnSleep();
        // The time is stored only for a logged-in session. Storing null otherwise keeps OnResume
        // from triggering a logout.
        _backgroundSince = LoginEstaLogado ? DateTime.UtcNow : null;
    }
    #endregion

    #region Ações quando o aplicativo está sendo carregado do segundo plano
    protected override async void OnResume()
    {
        base.OnResume();
        // Handlers are registered again on resume as well as on start.
        _whatsappSignalRService.RegisterGlobalHandlers();

        // Fallback para Android: se app ficou em background por mais de X minutos, desloga
        if (LoginEstaLogado && _backgroundSince.HasValue &&
            (DateTime.UtcNow - _backgroundSince.Value) > TimeSpan.FromMinutes(_appSettings.LogoutAfterMinutes))
        {
            // The comparison is strictly greater. For example, with LogoutAfterMinutes at 5, six
            // minutes in the background logs out, and exactly five does not.
            await ExecuteLogoutAsync();
            LoginEstaLogado = false;
            // Clearing both values stops a later resume from repeating the logout.
            _backgroundSince = null;
        }
    }
    #endregion

    #region Ações quando o aplicativo está sendo fechado
    [Obsolete]
    private async Task ExecuteLogoutAsync()
    {
        try
        {
            await _inactivityLogoutService.LogoutAsync();
        }
        catch (Exception ex)
        {
            Log.Error(ex, AppResources.ErrorLogout);
        }
        finally
        {
            // This runs in finally, so the popup closes and the unauthenticated shell appears even
            // if LogoutAsync threw. The 200 ms delay postpones the switch, and returning false
            // makes the timer fire only once.
            Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    PopupManager.Close();
                    MainPage = new UnauthenticatedShell();
                });
                return false;
            });
            // The app goes on after a logout, so the static Serilog logger stays open; the batching
            // sink sends what it holds on its tick.
        }
    }
    #endregion

    #region Avisos ao usuário
    private static async Task MostrarAvisoTesteTokenAsync()
    {
        // Shows the notification-required alert on the current Shell.
        await Shell.Current.DisplayAlert(
            AppResources.NotificationRequired,
            AppResources.NotificationMessage,
            AppResources.ok);
    }
    #endregion
}
