/*
 * Declares the complaint service: clearing the view model's form, attaching a picked file, listing
 * past complaints and submitting a new one, with success reported as a bool.
 */
using System.Collections.ObjectModel;
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.ViewModel.Reclamation;

namespace APP_FENROTIA_SignalR.Services;

public interface IReclamationService
{
    void ClearForm(ReclamationViewModel vm);
    void HandleSelectedFile(FileResult file, ReclamationViewModel vm);
    Task<ObservableCollection<ReclamationModel>> GetReclamationsAsync();
    Task<bool> CreateReclamationAsync(ReclamationDto contact);
}
