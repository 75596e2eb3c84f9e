// Host example: boots the stand-in device, starts the app as Android does (MainApplication, then
// MainActivity), prints the page on the screen, and stops the activity on Enter or end of input.
using Android.Runtime;
using Android.StandIn;
using APP_FENROTIA_SignalR.Platforms.Android;

Phone.Boot();
Phone.Run(() => new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate());
var activity = Phone.Launch<MainActivity>();
Phone.WaitUntil(() => Phone.Screen != null);
var page = Phone.Screen!;
Console.WriteLine($"Screen: {page.GetType().Name} \"{page.Title}\"");
Console.WriteLine("Press Enter to stop the app.");
Console.ReadLine();
Phone.Stop(activity);
Console.WriteLine("Stopped.");
