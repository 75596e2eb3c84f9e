/*
 * Declares the repository contracts behind the vehicle code steps, reactivation requests, the
 * station list, backward navigation and notification deletion; most of their methods answer with
 * ApiResponse.
 */
using APP_FENROTIA_SignalR.Model;

namespace APP_FENROTIA_SignalR.Repositories
{
    public interface ISNTLVehicleRepository
    {
        Task<ApiResponse> ResendOTPAsync(string imei);
        Task<ApiResponse> MyVehicleOTPValidationAsync(string cardNumber, int otp);
        Task<ApiResponse> GetNotificationMessage(int otp);
    }

    public interface IReactivationRepository
    {
        Task<ApiResponse> SubmitReactivationRequestAsync(ReactivationRequest request);
    }

    public interface IStationRepository
    {
        /// <summary>
        /// Nullable result: callers must handle a missing response.
        /// </summary>
        Task<StationResponseDto?> GetStationResponseAsync();
    }

    public interface INavigationRepository
    {
        Task GoBackAsync();
    }

    public interface INotificationRepository
    {
        /// <summary>
        /// Returns nothing, so a caller cannot learn whether the deletion succeeded.
        /// </summary>
        void DeleteNotificationAPI(string uid);
    }
}
