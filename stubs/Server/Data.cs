// Part of the backend stand-in for the app's servers (see BackendStandIn.cs).
using System.Text.Json;
using APP_FENROTIA_SignalR;
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Resources.Strings;
using Microsoft.AspNetCore.SignalR;

/// <summary>The live notifications: the app acknowledges the ones it has read.</summary>
public class NotificationHub : Hub
{
    public bool Acknowledge(string id)
    {
        lock (BackendStandIn.State.Lock)
        {
            var notification = BackendStandIn.State.Notifications.FirstOrDefault(n => n.Id == id);
            if (notification != null) notification.Read = true;
            return notification != null;
        }
    }
}

public static partial class BackendStandIn
{
    static void MapData(WebApplication app)
    {
        app.MapGet("/" + Constants.GetStationEndpoint, () =>
        {
            lock (State.Lock) return Results.Ok(new StationResponseDto { Stations = State.Stations.ToList() });
        });

        app.MapGet("/" + Constants.TransactionsEndpoint, (HttpContext context) =>
        {
            if (User(context) is not { } user) return Results.Unauthorized();
            lock (State.Lock)
                return Results.Ok(State.Transactions.Where(t => t.AccountId == user.Id).Select(t => t.Transaction).Select(t =>
                {
                    t.HasOpenReclamation = State.Reclamations.Any(r => r.AccountId == user.Id && r.Reclamation.Status != ReclamationStatus.Closed
                        && r.Reclamation.NumeroAuthorization == t.N_Autorisation);
                    return t;
                }).OrderByDescending(t => t.Date_Transaction).ToList());
        });

        // A card payment: only the signed-in holder's own card is accepted.
        app.MapPost("/" + Constants.TransactionsEndpoint, (CardModel card, HttpContext context) =>
        {
            if (User(context) is not { } user || user.CardNumber != card.CardNumber) return Results.BadRequest();
            var transaction = new Transaction
            {
                Id = State.NewId(), N_Autorisation = Store.NewCode() + Store.NewCode(), Date_Transaction = DateTime.Now,
                Montant_Transaction = card.Montant, Statut_Transaction = TransactionStatus.approuvee,
            };
            lock (State.Lock) State.Transactions.Add((user.Id, transaction));
            return Results.Ok(new TransactionModel
            {
                Id = transaction.Id, CardNumber = card.CardNumber, Immatriculation = card.Immatriculation, Montant = card.Montant,
                N_Autorisation = transaction.N_Autorisation, Date_Transaction = transaction.Date_Transaction,
            });
        });

        // The balance is the number of the user's notifications not yet acknowledged.
        app.MapGet("/NotificationSolde", (HttpContext context) =>
        {
            if (User(context) is not { } user) return Results.Unauthorized();
            lock (State.Lock) return Results.Ok(new NotificationSoldeResponse { Solde = State.Notifications.Count(n => n.AccountId == user.Id && !n.Read) });
        });

        app.MapDelete("/" + Constants.NotificationsEndpoint + "/{id}", (string id, HttpContext context) =>
        {
            if (User(context) is not { } user) return Results.Unauthorized();
            lock (State.Lock) return State.Notifications.RemoveAll(n => n.Id == id && n.AccountId == user.Id) > 0 ? Results.Ok() : Results.NotFound();
        });

        app.MapGet("/Reclamation", (HttpContext context) =>
        {
            if (User(context) is not { } user) return Results.Unauthorized();
            lock (State.Lock) return Results.Ok(State.Reclamations.Where(r => r.AccountId == user.Id).Select(r => r.Reclamation).ToList());
        });

        app.MapPost("/Reclamation", async (HttpContext context) =>
        {
            if (User(context) is not { } user) return Results.Unauthorized();
            var form = await context.Request.ReadFormAsync();
            if (string.IsNullOrWhiteSpace(form["Title"]) || string.IsNullOrWhiteSpace(form["Description"])) return Results.BadRequest();
            var file = form.Files["ImageFile"];
            var id = State.NewId();
            var reclamation = new ReclamationModel
            {
                Id = id, TicketNumber = $"R-{id:D5}", Title = form["Title"], Description = form["Description"], CreatedAt = DateTime.Now,
                NumeroAuthorization = form["NumeroAuthorization"], Status = ReclamationStatus.Open,
            };
            lock (State.Lock)
            {
                reclamation.Transaction = State.Transactions.FirstOrDefault(t => t.AccountId == user.Id && t.Transaction.N_Autorisation == reclamation.NumeroAuthorization).Transaction;
                State.Reclamations.Add(new StoredReclamation(user.Id, reclamation, file?.FileName, file?.ContentType, file?.Length ?? 0));
            }
            return Results.Ok(new { reclamation.Id, reclamation.TicketNumber });
        });

        app.MapPost("/Logs/app-logs", async (HttpContext context) =>
        {
            var batch = await new StreamReader(context.Request.Body).ReadToEndAsync();
            JsonDocument.Parse(batch).Dispose();
            lock (State.Lock) State.LogBatches.Add(batch);
            return Results.Ok();
        });
    }

    /// <summary>The fleet manager's and the test driver's side: approvals, codes, data and the outage switch.</summary>
    static void MapAdmin(WebApplication app)
    {
        var admin = app.MapGroup("/admin");
        admin.MapGet("/requests", () => { lock (State.Lock) return Results.Ok(State.Requests.ToList()); });
        admin.MapPost("/requests/{id:int}/approve", (int id) => Results.Ok(State.Approve(id)));
        admin.MapPost("/requests/{id:int}/reject", (int id) => { State.Reject(id); return Results.Ok(); });
        admin.MapPost("/outage/{on:bool}", (bool on) => { State.Outage = on; return Results.Ok(); });
        admin.MapGet("/mail/{email}", (string email) => { lock (State.Lock) return State.ResetCodes.TryGetValue(email, out var code) ? Results.Ok(code) : Results.NotFound(); });
        admin.MapGet("/cards/{card}/otp", (string card) => { lock (State.Lock) return State.Accounts.FirstOrDefault(a => a.CardNumber == card) is { } account ? Results.Ok(account.CardOtp) : Results.NotFound(); });
        admin.MapPost("/access-codes/{code:int}", (int code, JsonElement body) => { lock (State.Lock) State.AccessCodes[code] = body.GetProperty("message").GetString()!; return Results.Ok(); });
        admin.MapPost("/stations", (StationDto station) => { lock (State.Lock) State.Stations.Add(station); return Results.Ok(); });
        admin.MapPost("/accounts/{id:int}/transactions", (int id, Transaction transaction) => { lock (State.Lock) State.Transactions.Add((id, transaction)); return Results.Ok(); });
        admin.MapPost("/accounts/{id:int}/notifications", async (int id, StoredNotification notification, IHubContext<NotificationHub> hub) =>
        {
            notification.AccountId = id;
            State.AddNotification(notification);
            await hub.Clients.All.SendAsync(AppResources.NotificationAddedMethod, notification.Id, notification.Title);
            await hub.Clients.All.SendAsync(APP_FENROTIA_SignalR.Services.WhatsappSignalRService.ReceiveNotificationMethod,
                new Dictionary<string, object> { ["id"] = notification.Id, ["title"] = notification.Title, ["body"] = notification.Body });
            return Results.Ok(new { notification.Id });
        });
        admin.MapGet("/reclamations", () => { lock (State.Lock) return Results.Ok(State.Reclamations.ToList()); });
        admin.MapGet("/logs", () => { lock (State.Lock) return Results.Ok(State.LogBatches.ToList()); });
    }
}
