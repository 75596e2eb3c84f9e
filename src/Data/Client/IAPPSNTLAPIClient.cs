/*
 * Declares two backend client contracts: one for account changes and the device's activation
 * token, answering with OperationResult, ActivationResponse or ApiResponse, and one that groups
 * transaction creation with begin, commit and rollback calls.
 */
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Service;

namespace APP_FENROTIA_SignalR.Data.Client
{
    public interface IAPPSNTLAPIClient
    {
        Task<OperationResult> DeleteUserAsync(int userId);
        Task<ActivationResponse> GetActivationTokenAsync();
        Task<ApiResponse> UpdatePasswordAsync(UpdatePasswordRequest request);
        Task<OperationResult> UpdateUserProfileAsync(UpdateUserProfileRequest request);
    }

    public interface IAPPSNTLClient
    {
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
        void ExecuteInTransaction(Action action);
        Task<TransactionModel> CreateTransactionAsync(CardModel card);
    }
}
