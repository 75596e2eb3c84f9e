// Stand-in for SkiaSharp.Extended.UI (not served by the registry): a Lottie view that keeps its
// settings and draws nothing.
namespace SkiaSharp.Extended.UI.Controls;

public enum SKLottieRepeatMode { Reverse }

public class SKLottieView : View
{
    public string? Source { get; set; }
    public int RepeatCount { get; set; }
    public SKLottieRepeatMode RepeatMode { get; set; }
}
