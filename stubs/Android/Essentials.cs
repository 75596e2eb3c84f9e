// Stand-in for the device's side of MAUI Essentials, kept in memory on the stand-in device (Phone).
using System.Globalization;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Android.StandIn;

sealed class PreferencesStandIn : IPreferences
{
    static string Key(string key, string? sharedName) => $"{sharedName}/{key}";
    public bool ContainsKey(string key, string? sharedName = null) => Phone.PreferenceStore.ContainsKey(Key(key, sharedName));
    public void Remove(string key, string? sharedName = null) => Phone.PreferenceStore.TryRemove(Key(key, sharedName), out _);
    public void Clear(string? sharedName = null)
    {
        foreach (var key in Phone.PreferenceStore.Keys.Where(k => k.StartsWith($"{sharedName}/"))) Phone.PreferenceStore.TryRemove(key, out _);
    }
    public void Set<T>(string key, T value, string? sharedName = null) => Phone.PreferenceStore[Key(key, sharedName)] = value;
    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        if (!Phone.PreferenceStore.TryGetValue(Key(key, sharedName), out var value) || value is null) return defaultValue;
        return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }
}

sealed class SecureStorageStandIn : ISecureStorage
{
    public Task<string?> GetAsync(string key) => Task.FromResult(Phone.SecureStore.TryGetValue(key, out var v) ? v : null);
    public Task SetAsync(string key, string value) { Phone.SecureStore[key] = value; return Task.CompletedTask; }
    public bool Remove(string key) => Phone.SecureStore.TryRemove(key, out _);
    public void RemoveAll() => Phone.SecureStore.Clear();
}

sealed class DeviceInfoStandIn : IDeviceInfo
{
    /// <summary>
    /// These are fixed values, where MAUI reports the device's own model, maker and OS version.
    /// </summary>
    public string Model => "Stand-in phone";
    public string Manufacturer => "Stand-in";
    public string Name => "Stand-in phone";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Physical;
}

sealed class ConnectivityStandIn : IConnectivity
{
    public static readonly ConnectivityStandIn Instance = new();
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];
    public NetworkAccess NetworkAccess => Phone.NetworkAccess;
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
    internal void Raise(ConnectivityChangedEventArgs args) => ConnectivityChanged?.Invoke(this, args);
    /// <summary>A new process: no app listens to the network yet.</summary>
    internal void NewProcess() => ConnectivityChanged = null;
}

sealed class GeolocationStandIn : IGeolocation
{
    public Task<Location?> GetLastKnownLocationAsync() => Task.FromResult(Phone.Location);
    public Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Phone.Location);
    /// <summary>
    /// Listening never starts here: the start call gives false and LocationChanged is never raised,
    /// while MAUI starts location updates.
    /// </summary>
    public bool IsListeningForeground => false;
    public bool IsEnabled => true;
    public event EventHandler<GeolocationLocationChangedEventArgs>? LocationChanged;
    public event EventHandler<GeolocationListeningFailedEventArgs>? ListeningFailed;
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);
    public void StopListeningForeground() { }
}

sealed class FilePickerStandIn : IFilePicker
{
    public Task<FileResult?> PickAsync(PickOptions? options = null)
    {
        var path = Phone.NextPickedFile;
        Phone.NextPickedFile = null;
        if (path is null) return Task.FromResult<FileResult?>(null);
        var contentType = Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".jpg" or ".jpeg" => "image/jpeg",
            ".png" => "image/png",
            ".pdf" => "application/pdf",
            _ => "application/octet-stream",
        };
        return Task.FromResult<FileResult?>(new FileResult(path, contentType));
    }

    public async Task<IEnumerable<FileResult?>> PickMultipleAsync(PickOptions? options = null) => [await PickAsync(options)];
}

sealed class LauncherStandIn : ILauncher
{
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(Phone.CanLaunch);
    public Task<bool> OpenAsync(Uri uri)
    {
        if (!Phone.CanLaunch) throw new InvalidOperationException($"No activity found to handle {uri}");
        Phone.LaunchedUris.Add(uri);
        return Task.FromResult(true);
    }
    public Task<bool> OpenAsync(OpenFileRequest request) => OpenAsync(new Uri(request.File.FullPath));
    public Task<bool> TryOpenAsync(Uri uri) => Task.FromResult(Phone.CanLaunch && OpenAsync(uri).Result);
}

sealed class AppInfoStandIn : IAppInfo
{
    public string PackageName => Phone.PackageName;
    public string Name => Phone.PackageName;
    public string VersionString => Phone.AppVersion.ToString();
    public Version Version => Phone.AppVersion;
    public string BuildString => Phone.AppVersion.Build.ToString(CultureInfo.InvariantCulture);
    /// <summary>
    /// This does nothing in the stub, where MAUI opens the app's settings screen.
    /// </summary>
    public void ShowSettingsUI() { }
    /// <summary>
    /// The theme is always Light here, where MAUI reports the device's current theme.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

sealed class FileSystemStandIn : IFileSystem
{
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(Phone.DataDirectory, "cache")).FullName;
    public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Phone.DataDirectory, "files")).FullName;
    /// <summary>
    /// Any name throws FileNotFoundException, and it throws on the call itself rather than in a
    /// faulted task, where MAUI opens the packaged asset.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
}
