/*
 * Each of the nineteen interfaces here has exactly one implementing class beside it, and two
 * classes stand alone. Neither side declares anything, so a consumer that receives one of these
 * interfaces can call nothing through it until members are added to the interface and implemented
 * in its class.
 */
namespace APP_FENROTIA_SignalR.Services;

// Services the start registers and no page or job calls yet: they hold no members.
public interface IAccountRepository { }
public class AccountRepository : IAccountRepository { }
public interface IReclamationRepository { }
public class ReclamationRepository : IReclamationRepository { }
public interface ITokenService { }
public class TokenService : ITokenService { }
/// <summary>
/// EventService has no interface here, so it can only be requested by its class.
/// </summary>
public class EventService { }
public interface IIdentityService { }
public class IdentityService : IIdentityService { }
public interface IInvoicingRepository { }
public class InvoicingRepository : IInvoicingRepository { }
public interface IMapProvider { }
public class MapProvider : IMapProvider { }
public interface ITransactionService { }
public class TransactionService : ITransactionService { }
public interface IDashboardService { }
public class DashboardService : IDashboardService { }
public interface IPushNotificationService { }
public class PushNotificationService : IPushNotificationService { }
public interface IUserContext { }
public class UserContext : IUserContext { }
public interface IAuthenticationStateService { }
public class AuthenticationStateService : IAuthenticationStateService { }
public interface IAccountLocalRepository { }
/// <summary>
/// Unlike most pairs here, the class name does not follow the interface name:
/// AccountDatabaseRepository implements IAccountLocalRepository.
/// </summary>
public class AccountDatabaseRepository : IAccountLocalRepository { }
public interface IAccountRemoteRepository { }
/// <summary>
/// AccountApiRepository implements IAccountRemoteRepository, another pair whose names differ.
/// </summary>
public class AccountApiRepository : IAccountRemoteRepository { }
public interface ISessionStore { }
public class SessionStore : ISessionStore { }
/// <summary>
/// FirebaseService, like EventService, stands alone without an interface.
/// </summary>
public class FirebaseService { }
public interface INetworkObserver { }
public class NetworkObserver : INetworkObserver { }
public interface INetworkService { }
public class NetworkService : INetworkService { }
public interface IReclamationTypeService { }
public class ReclamationTypeService : IReclamationTypeService { }
public interface IAlertService { }
public class AlertService : IAlertService { }
public interface IApplicationModelProvider { }
public class ApplicationModelProvider : IApplicationModelProvider { }
