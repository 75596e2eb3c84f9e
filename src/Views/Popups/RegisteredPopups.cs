using CommunityToolkit.Maui.Views;

namespace APP_FENROTIA_SignalR.Views.Popups;

// Popups the start registers and nothing shows yet: they hold no content.
public class PinPopup : Popup { }
public class OtpPopup : Popup { }
public class DemandsPopup : Popup { }
public class ReclamationPopup : Popup { }
