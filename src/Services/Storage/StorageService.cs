/*
 * Wraps MAUI Preferences and SecureStorage: typed overloads read and write plain preferences, and
 * generic helpers store objects as JSON strings. The secure string methods use plain Preferences
 * instead on an iOS virtual device. Errors while reading from SecureStorage are written to the
 * console and come back as null or the type's default.
 */
using APP_FENROTIA_SignalR.Interfaces.Storage;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace APP_FENROTIA_SignalR.Services.Storage;

public class StorageService : IStorageService
{
    public void SavePreference(string key, string value)
    {
        Preferences.Set(key, value);
    }

    public void SavePreference(string key, int value)
    {
        Preferences.Set(key, value);
    }

    public void SavePreference(string key, double value)
    {
        Preferences.Set(key, value);
    }

    public void SavePreference(string key, bool value)
    {
        Preferences.Set(key, value);
    }

    public string GetPreference(string key, string defaultValue = "")
    {
        return Preferences.Get(key, defaultValue);
    }

    public bool GetPreference(string key, bool defaultValue = true)
    {
        // The bool overload defaults to true, while the numeric overloads default to zero and the
        // string overload to the empty string.
        return Preferences.Get(key, defaultValue);
    }

    public int GetPreference(string key, int defaultValue = 0)
    {
        return Preferences.Get(key, defaultValue);
    }

    public double GetPreference(string key, double defaultValue = 0)
    {
        return Preferences.Get(key, defaultValue);
    }

    public void RemovePreference(string key)
    {
        Preferences.Remove(key);
    }

    public async Task SaveSecureDataAsync(string key, string value)
    {
        // Save, get and remove all use this same iOS virtual-device check, so the three always
        // work on the same store.
        if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.DeviceType == DeviceType.Virtual)
        {
            Preferences.Set(key, value);
        }
        else
        {
            await SecureStorage.SetAsync(key, value);
        }
    }

    public async Task<string> GetSecureDataAsync(string key)
    {
        try
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.DeviceType == DeviceType.Virtual)
            {
                return Preferences.Get(key, string.Empty);
            }
            else
            {
                // SecureStorage yields null for a key that was never set, and that null is passed
                // on.
                return await SecureStorage.GetAsync(key);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"⚠️ SecureStorage not available correctly: {ex.Message}");
            // A read error returns null, the same result as a missing key.
            return null;
        }
    }

    public async Task RemoveSecureDataAsync(string key)
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.DeviceType == DeviceType.Virtual)
        {
            Preferences.Remove(key);
        }
        else
        {
            // SecureStorage.Remove is synchronous, so this branch finishes without awaiting
            // anything.
            SecureStorage.Remove(key);
        }
    }

    public void SaveObject<T>(string key, T obj)
    {
        var json = JsonConvert.SerializeObject(obj);
        Preferences.Set(key, json);
    }

    public T GetObject<T>(string key)
    {
        var json = Preferences.Get(key, string.Empty);
        if (!string.IsNullOrEmpty(json))
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
        // A missing key reads as the empty string and yields default(T), which is null for
        // reference types and zero for numbers.
        return default(T);
    }

    public async Task SaveSecureObjectAsync<T>(string key, T obj)
    {
        var json = JsonConvert.SerializeObject(obj);
        // Unlike SaveSecureDataAsync, this writes to SecureStorage on every platform.
        await SecureStorage.SetAsync(key, json);
    }

    public async Task<T> GetSecureObjectAsync<T>(string key)
    {
        try
        {
            var json = await SecureStorage.GetAsync(key);
            return !string.IsNullOrEmpty(json) ? JsonConvert.DeserializeObject<T>(json) : default(T);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"⚠️ SecureStorage not available correctly: {ex.Message}");
            // The catch also covers JSON deserialization errors, which likewise return default.
            return default;
        }
    }
}
