// Part of the backend stand-in for the app's servers (see BackendStandIn.cs).
using APP_FENROTIA_SignalR.Model;

/// <summary>The backend stand-in's in-memory state; every member is used under its own lock.</summary>
public class Store
{
    public readonly object Lock = new();
    public bool Outage;
    public int NextId = 1;
    public List<ActivationRequest> Requests = new();
    public List<Account> Accounts = new();
    public Dictionary<string, int> AccessTokens = new();
    public Dictionary<string, AuthorizationCode> Codes = new();
    public Dictionary<string, string> ResetCodes = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>Devices the register route refused for a card linked to another device, with that card.</summary>
    public Dictionary<string, string> LinkedCardRefusals = new();
    public Dictionary<int, string> AccessCodes = new();
    public List<StationDto> Stations = new();
    public List<(int AccountId, Transaction Transaction)> Transactions = new();
    public List<StoredReclamation> Reclamations = new();
    public List<StoredNotification> Notifications = new();
    public List<string> LogBatches = new();

    public int NewId() => NextId++;

    public static string NewCode() => Random.Shared.Next(1000, 10000).ToString();

    /// <summary>The fleet manager approves a request: an activation creates the account bound to the
    /// request's device, a reactivation moves the card holder's account to the new device.</summary>
    public Account Approve(int requestId)
    {
        lock (Lock)
        {
            var request = Requests.Single(r => r.Id == requestId);
            request.Status = ActivationStatus.Approved;
            var account = Accounts.FirstOrDefault(a => a.CardNumber == request.CardNumber);
            if (account == null)
            {
                account = new Account
                {
                    Id = NewId(), FirstName = request.Name, LastName = request.LastName, Email = request.Email,
                    Phone = request.Phone, CardNumber = request.CardNumber, Password = $"Pw-{Guid.NewGuid():N}"[..11], CardOtp = NewCode(),
                };
                Accounts.Add(account);
            }
            account.Imei = request.DeviceToken;
            return account;
        }
    }

    public void Reject(int requestId)
    {
        lock (Lock) Requests.Single(r => r.Id == requestId).Status = ActivationStatus.Rejected;
    }

    public void AddNotification(StoredNotification notification)
    {
        lock (Lock) Notifications.Add(notification);
    }
}

public class ActivationRequest
{
    public int Id { get; set; }
    public bool Reactivation { get; set; }
    public string Name { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string CardNumber { get; set; }
    public string AppToken { get; set; }
    public string DeviceToken { get; set; }
    public string Immatriculation { get; set; }
    public ActivationStatus Status { get; set; } = ActivationStatus.Ongoing;
}

public class Account : UserProfile
{
    public string Imei { get; set; }
    public string Password { get; set; }
    public string CardOtp { get; set; }
}

public record AuthorizationCode(int AccountId, string ClientId, string RedirectUri, string Nonce, string CodeChallenge);

public record StoredReclamation(int AccountId, ReclamationModel Reclamation, string FileName, string ContentType, long FileLength);

public class StoredNotification
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public int AccountId { get; set; }
    public string Title { get; set; }
    public string Body { get; set; }
    public bool Read { get; set; }
}
