namespace APP_FENROTIA_SignalR.Views.Pages.Common;

// A route of the unauthenticated shell that nothing opens yet: an empty page.
public class WebViewBrowser : ContentPage { }
