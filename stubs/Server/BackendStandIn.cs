// Stand-in for the app's servers, which cannot be had: one ASP.NET Core program on
// http://127.0.0.1:5080 with its state in memory (Store). It serves the activation requests and
// their approval by the fleet manager (admin routes), a plain OpenID Connect sign-in (discovery,
// authorize form, token, jwks, userinfo, end session), the account, vehicle-code, station,
// transaction, notification, complaint and log routes the app calls, and the notification hub.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using APP_FENROTIA_SignalR;
using APP_FENROTIA_SignalR.Model;
using Microsoft.AspNetCore.SignalR;

public static partial class BackendStandIn
{
    public const string Url = "http://127.0.0.1:5080";
    public const string ClientId = "fenrotia-mobile";
    public const string ClientSecret = "fenrotia-mobile-secret";

    public static Store State { get; private set; } = new();

    /// <summary>Empties the state, as a fresh server.</summary>
    public static void Reset() => State = new Store();

    /// <summary>Starts the server; the state starts empty.</summary>
    public static async Task<WebApplication> StartAsync()
    {
        Reset();
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(Url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSignalR();
        var app = builder.Build();
        app.Use(async (context, next) =>
        {
            // The fleet manager's switch: while the server is down, only the admin routes answer.
            if (State.Outage && !context.Request.Path.StartsWithSegments("/admin"))
                context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
            else
                await next();
        });
        app.MapHub<NotificationHub>("/" + Constants.NotificationHubPath);
        MapActivation(app);
        MapSignIn(app);
        MapAccount(app);
        MapVehicle(app);
        MapData(app);
        MapAdmin(app);
        await app.StartAsync();
        return app;
    }

    /// <summary>The account whose access token the request carries.</summary>
    static Account? User(HttpContext context)
    {
        var token = Bearer(context);
        lock (State.Lock)
            return token != null && State.AccessTokens.TryGetValue(token, out var id) ? State.Accounts.FirstOrDefault(a => a.Id == id) : null;
    }

    static string? Bearer(HttpContext context)
    {
        var header = context.Request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ") ? header["Bearer ".Length..] : null;
    }

    static IResult Message(bool success, string? messageKey, string? message = null, int status = 200) =>
        Results.Json(new BaseResponse<bool> { Success = success, Data = success, MessageKey = messageKey, Message = message }, statusCode: status);

    static void MapActivation(WebApplication app)
    {
        app.MapPost("/" + Token.Register, (JsonElement body) =>
        {
            string Field(string name) => body.TryGetProperty(name, out var v) ? v.GetString() ?? "" : "";
            var card = Field("cardNumber");
            if (card.Length != 16 || !card.All(char.IsDigit))
                return Results.BadRequest("Invalid card data.");
            lock (State.Lock)
            {
                var active = State.Requests.Where(r => r.Status != ActivationStatus.Rejected).ToList();
                if (active.Any(r => r.Email.Equals(Field("email"), StringComparison.OrdinalIgnoreCase)) ||
                    State.Accounts.Any(a => a.Email.Equals(Field("email"), StringComparison.OrdinalIgnoreCase)))
                    return Results.ValidationProblem(new Dictionary<string, string[]> { [Token.Email] = ["The email is already used."] });
                if (active.Any(r => r.CardNumber == card && r.DeviceToken != Field("deviceToken")) ||
                    State.Accounts.Any(a => a.CardNumber == card && a.Imei != Field("deviceToken")))
                {
                    // The refused device may reactivate the card: a code can be sent for it.
                    State.LinkedCardRefusals[Field("deviceToken")] = card;
                    return Results.ValidationProblem(new Dictionary<string, string[]> { [Token.CardNumberError] = ["The card is linked to another device."] });
                }
                var request = new ActivationRequest
                {
                    Id = State.NewId(), Name = Field("name"), LastName = Field("lastName"), Email = Field("email"), Phone = Field("phone"),
                    CardNumber = card, AppToken = Field("appToken"), DeviceToken = Field("deviceToken"), Immatriculation = Field("immatriculation"),
                };
                State.Requests.Add(request);
                return Results.Ok(new { request.Id });
            }
        });

        // The request of the calling device (its token is the bearer before sign-in), or of the signed-in user's device.
        app.MapGet("/" + a.hi.닁닂(), (HttpContext context) =>
        {
            var device = User(context)?.Imei ?? Bearer(context);
            lock (State.Lock)
            {
                var request = State.Requests.LastOrDefault(r => r.DeviceToken == device);
                return Results.Ok(new ActivationResponse
                {
                    Status = request?.Status ?? ActivationStatus.NoRequest,
                    Message = request == null ? null : $"{request.Name} {request.LastName}",
                });
            }
        });
    }

    static void MapAccount(WebApplication app)
    {
        app.MapDelete($"/{a.hi.닁닎()}{a.hi.닁뉷()}{{userId:int}}", (int userId, HttpContext context) =>
        {
            var user = User(context);
            if (user == null || user.Id != userId)
                return Results.Text("Only the signed-in user's own account can be deleted.", statusCode: 403);
            lock (State.Lock)
            {
                State.Accounts.Remove(user);
                State.Requests.RemoveAll(r => r.CardNumber == user.CardNumber);
                foreach (var token in State.AccessTokens.Where(t => t.Value == userId).ToList()) State.AccessTokens.Remove(token.Key);
            }
            return Results.Ok();
        });

        app.MapPost("/" + a.hi.닁뉚(), (UpdatePasswordRequest request, HttpContext context) =>
        {
            var user = User(context);
            if (user == null) return Results.Unauthorized();
            if (request.CurrentPassword != user.Password || request.NewPassword != request.ConfirmPassword)
                return Message(false, null, "The current password is wrong or the new ones differ.");
            user.Password = request.NewPassword;
            return Message(true, "PasswordReset");
        });

        app.MapPost("/" + a.hi.닍뉱(), (UpdateUserProfileRequest request, HttpContext context) =>
        {
            var user = User(context);
            if (user == null) return Results.Unauthorized();
            (user.FirstName, user.LastName, user.Email, user.Phone) = (request.FirstName, request.LastName, request.Email, request.Phone);
            return Results.Ok();
        });

        app.MapGet("/" + Constants.UserProfileEndpoint, (HttpContext context) => User(context) is { } user
            ? Results.Ok(new UserProfile { Id = user.Id, FirstName = user.FirstName, LastName = user.LastName, Email = user.Email, Phone = user.Phone, CardNumber = user.CardNumber })
            : Results.Unauthorized());

        // Password recovery: the code goes to the account's mailbox (GET /admin/mail/{email}).
        app.MapPost("/" + Constants.ForgotPasswordEndpoint, (JsonElement body) =>
        {
            var email = body.GetProperty("email").GetString()!;
            lock (State.Lock)
            {
                if (!State.Accounts.Any(a => a.Email.Equals(email, StringComparison.OrdinalIgnoreCase)))
                    return Message(false, null, "No account uses this email.", 404);
                State.ResetCodes[email] = Store.NewCode();
            }
            return Message(true, "CodeSent");
        });

        app.MapPost("/" + Constants.VerifyResetCodeEndpoint, (JsonElement body) => ResetCodeMatches(body)
            ? Message(true, "CodeValid") : Message(false, "CodeInvalid", status: 400));

        app.MapPost("/" + Constants.ResetPasswordEndpoint, (JsonElement body) =>
        {
            if (!ResetCodeMatches(body)) return Message(false, "CodeInvalid", status: 400);
            var email = body.GetProperty("email").GetString()!;
            lock (State.Lock)
            {
                State.Accounts.Single(a => a.Email.Equals(email, StringComparison.OrdinalIgnoreCase)).Password = body.GetProperty("password").GetString();
                State.ResetCodes.Remove(email);
            }
            return Message(true, "PasswordReset");
        });
    }

    static bool ResetCodeMatches(JsonElement body)
    {
        lock (State.Lock)
            return State.ResetCodes.TryGetValue(body.GetProperty("email").GetString() ?? "", out var code) && code == body.GetProperty("code").GetString();
    }

    static void MapVehicle(WebApplication app)
    {
        // A new code for the card of the account (or request, or refused linked-card request) of this device; the holder reads it at GET /admin/cards/{card}/otp.
        app.MapPost("/" + Constants.ResendOtpEndpoint, (JsonElement body) =>
        {
            var imei = body.GetProperty("Imei").GetString();
            lock (State.Lock)
            {
                var card = State.Accounts.FirstOrDefault(a => a.Imei == imei)?.CardNumber ?? State.Requests.LastOrDefault(r => r.DeviceToken == imei)?.CardNumber
                    ?? State.LinkedCardRefusals.GetValueOrDefault(imei ?? "");
                var account = State.Accounts.FirstOrDefault(a => a.CardNumber == card);
                if (account == null) return Results.NotFound();
                account.CardOtp = Store.NewCode();
                return Results.Ok();
            }
        });

        app.MapPost("/" + Constants.OtpValidationEndpoint, (OTPValidationRequest request) =>
        {
            lock (State.Lock)
            {
                var account = State.Accounts.FirstOrDefault(a => a.CardNumber == request.CardNumber);
                if (account == null) return Results.BadRequest();
                var valid = account.CardOtp == request.Otp.ToString(CultureInfo.InvariantCulture);
                return Message(valid, valid ? "CodeValid" : "CodeInvalid");
            }
        });

        app.MapPost("/" + Constants.ResendNotificationTokenEndpoint, (JsonElement body) =>
        {
            lock (State.Lock)
                return State.AccessCodes.TryGetValue(body.GetProperty("accessCode").GetInt32(), out var message)
                    ? Message(true, null, message) : Message(false, "CodeInvalid");
        });

        // A reactivation moves an existing card holder's account to a new device once approved.
        app.MapPost("/" + Constants.ReactivationRequestEndpoint, (ReactivationRequest request) =>
        {
            lock (State.Lock)
            {
                var account = State.Accounts.FirstOrDefault(a => a.CardNumber == request.CardNumber);
                if (account == null) return Results.BadRequest();
                State.Requests.Add(new ActivationRequest
                {
                    Id = State.NewId(), Reactivation = true, Name = account.FirstName, LastName = account.LastName, Email = account.Email,
                    Phone = account.Phone, CardNumber = account.CardNumber, AppToken = request.AppToken, DeviceToken = request.Imei,
                });
                return Message(true, "ReactivationSubmitted");
            }
        });
    }
}
