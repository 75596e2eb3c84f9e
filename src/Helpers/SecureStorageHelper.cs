namespace APP_FENROTIA_SignalR.Helpers;

// Registered by the start and used by nothing yet.
public class SecureStorageHelper { }
