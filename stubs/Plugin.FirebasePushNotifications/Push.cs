// Stand-in for Plugin.FirebasePushNotifications (not served by the registry): the device's
// notification permission and push service. The user's answer to the permission request and the
// pushes that arrive are set by the host example or the tests; registration issues a device token.
using Microsoft.Extensions.DependencyInjection;
using Plugin.FirebasePushNotifications.Model;

namespace Plugin.FirebasePushNotifications.Model
{
    public enum AuthorizationStatus { NotDetermined, Denied, Authorized }
}

namespace Plugin.FirebasePushNotifications
{
    public class FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) : EventArgs
    {
        public IDictionary<string, object> Data { get; } = data;
    }

    public interface INotificationPermissions
    {
        Task RequestPermissionAsync();
        Task<AuthorizationStatus> GetAuthorizationStatusAsync();
    }

    public interface IFirebasePushNotification
    {
        string? Token { get; }
        event EventHandler<FirebasePushNotificationDataEventArgs> NotificationReceived;
        Task RegisterForPushNotificationsAsync();
    }

    public class NotificationPermissions : INotificationPermissions
    {
        /// <summary>What the user answers when the system asks for the notification permission.</summary>
        public static AuthorizationStatus UserAnswer { get; set; } = AuthorizationStatus.Denied;
        public static AuthorizationStatus Status { get; set; } = AuthorizationStatus.NotDetermined;

        public Task RequestPermissionAsync()
        {
            if (Status == AuthorizationStatus.NotDetermined) Status = UserAnswer;
            return Task.CompletedTask;
        }

        public Task<AuthorizationStatus> GetAuthorizationStatusAsync() => Task.FromResult(Status);
    }

    public class FirebasePushNotification : IFirebasePushNotification
    {
        public static FirebasePushNotification? Current { get; private set; }
        public string? Token { get; private set; }
        public event EventHandler<FirebasePushNotificationDataEventArgs>? NotificationReceived;

        public FirebasePushNotification() => Current = this;

        public Task RegisterForPushNotificationsAsync()
        {
            if (NotificationPermissions.Status != AuthorizationStatus.Authorized)
                throw new InvalidOperationException("Notification permission is not granted.");
            Token ??= Guid.NewGuid().ToString("N");
            return Task.CompletedTask;
        }

        /// <summary>A push message arrives on the device.</summary>
        public void Receive(IDictionary<string, object> data)
        {
            if (Token != null) NotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }
    }

    public static class MauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseFirebasePushNotifications(this MauiAppBuilder builder)
        {
            builder.Services.AddSingleton<INotificationPermissions, NotificationPermissions>();
            builder.Services.AddSingleton<IFirebasePushNotification, FirebasePushNotification>();
            return builder;
        }
    }
}
