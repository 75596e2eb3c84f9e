namespace APP_FENROTIA_SignalR.Platforms.Android;

/// <summary>Keeps the Android id that MainActivity reads at creation.</summary>
public static class AndroidIdProvider
{
    public static string Id { get; private set; } = string.Empty;

    public static void Set(string androidId) => Id = androidId;
}
