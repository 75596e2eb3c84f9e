using APP_FENROTIA_SignalR.Platforms.Android;

namespace APP_FENROTIA_SignalR.Helpers
{
    /// <summary>The device id that MainActivity records; the sign-in "imei" claim must equal it.</summary>
    public static class DeviceHelper
    {
        public static string GetImei() => AndroidIdProvider.Id;
    }

    public static class BrinerixPhoneInfo
    {
        public static string DeviceID() => DeviceHelper.GetImei();
    }
}
