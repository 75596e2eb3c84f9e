namespace APP_FENROTIA_SignalR.Service
{
    /// <summary>Outcome of an account operation, with the server's or the app's message on failure.</summary>
    public class OperationResult
    {
        public bool IsSuccessful { get; set; }
        public string Message { get; set; }
    }
}
