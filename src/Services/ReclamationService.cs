/*
 * Loads and submits claims through the Reclamation endpoint of the authenticated HTTP client, and
 * resets a ReclamationViewModel form. Loading returns claims newest first. Submitting sends
 * multipart form data with an optional image. A picked file is handed to a FileHelper. HTTP
 * failures and exceptions are logged and turned into an empty collection or false, so callers act
 * on the returned value alone.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.ViewModel.Reclamation;

namespace APP_FENROTIA_SignalR.Services;

public class ReclamationService : IReclamationService
{
    private readonly FileHelper _fileHelper;
    private readonly ILogger<ReclamationService> _logger;
    private readonly HttpClient _httpClient;
    private readonly FileHelper _injectedFileHelper;

    /// <summary>
    /// HttpClient comes from the authenticated named client, so its base address and handlers are
    /// set in that registration; relative paths like "Reclamation" depend on it.
    /// </summary>
    public ReclamationService(ILogger<ReclamationService> logger, IHttpClientFactory httpClientFactory, FileHelper fileHelper)
    {
        _logger = logger;
        _httpClient = httpClientFactory.CreateClient(Constants.AuthenticatedHttpClient);
        // HandleSelectedFile goes through this instance created here, not the one passed into the
        // constructor.
        _fileHelper = new FileHelper();
        _injectedFileHelper = fileHelper;
    }

    public void ClearForm(ReclamationViewModel vm)
    {
        // Clearing the file, its name and the preview image means the next submission starts with
        // no attachment.
        vm.Reclamation.Title = string.Empty;
        vm.Reclamation.Description = string.Empty;
        vm.Reclamation.File = null;
        vm.FileName = null;
        vm.SelectedImage = null;
    }

    public void HandleSelectedFile(FileResult file, ReclamationViewModel vm)
    {
        _fileHelper.HandleSelectedFile(file, vm);
    }

    public async Task<ObservableCollection<ReclamationModel>> GetReclamationsAsync()
    {
        try
        {
            var response = await _httpClient.GetAsync("Reclamation");
            if (response.IsSuccessStatusCode)
            {

                var content = await response.Content.ReadAsStringAsync();
                // Newtonsoft.Json matches property names case-insensitively by default.
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<ReclamationModel>>(content);
                // A body holding the JSON literal null deserializes to null; it is logged and
                // mapped to an empty collection like a failed request.
                if (result == null)
                {
                    _logger.LogError("❌ Nothing came when loading Reclamation page");
                    return new ObservableCollection<ReclamationModel>();
                }
                // Sorting by CreatedAt descending puts the most recent claim first.
                return new ObservableCollection<ReclamationModel>(result.OrderByDescending(r => r.CreatedAt));
            }
            else
            {
                _logger.LogError($"❌ Failed to retrieve Reclamation page: {response.ReasonPhrase}");
            }
            // A non-success response falls through to the same empty collection returned when
            // there are no claims.
            return new ObservableCollection<ReclamationModel>();
        }
        catch (Exception ex)
        {
            _logger.LogError($"❌ Failed to retrieve Reclamation page: {ex.Message}");
            return new ObservableCollection<ReclamationModel>();
        }
    }

    public async Task<bool> CreateReclamationAsync(ReclamationDto contact)
    {
        try
        {
            // Only Title and Description are required; when either is blank the method returns
            // false before any request is made.
            if (string.IsNullOrWhiteSpace(contact.Title) || string.IsNullOrWhiteSpace(contact.Description))
            {
                _logger.LogError("❌ Tous les champs sont obligatoires !");
                return false;
            }

            // Disposing the form also disposes the contents added to it, including the file
            // stream, when the method returns.
            using var form = new MultipartFormDataContent();
            form.Add(new StringContent(contact.Title), "Title");
            form.Add(new StringContent(contact.Description), "Description");
            // Optional fields are always sent, as empty strings when null, so every field name
            // appears in each request.
            form.Add(new StringContent(contact.TransactionId?.ToString() ?? string.Empty), "TransactionId");
            form.Add(new StringContent(contact.NumeroAuthorization ?? string.Empty), "NumeroAuthorization");
            // The invariant culture keeps a dot as decimal separator, so 12.5 is sent as 12.5 even
            // where the device culture would write 12,5.
            form.Add(new StringContent(contact.Montant.HasValue ? contact.Montant.Value.ToString(CultureInfo.InvariantCulture) : string.Empty), "Montant");
            form.Add(new StringContent(contact.NomPrenom ?? string.Empty), "NomPrenom");
            form.Add(new StringContent(contact.Mail ?? string.Empty), "Mail");
            form.Add(new StringContent(contact.Ville ?? string.Empty), "Ville");
            form.Add(new StringContent(contact.Telephone ?? string.Empty), "Telephone");

            // Ajouter la photo (si elle existe)
            if (contact.File != null && contact.File.Length > 0)
            {
                // The image part is named ImageFile and keeps the file's own name and content
                // type; a zero-length file is left out.
                var fileStream = new StreamContent(contact.File.OpenReadStream());
                fileStream.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contact.File.ContentType);
                form.Add(fileStream, "ImageFile", contact.File.FileName);
            }

            var response = await _httpClient.PostAsync("Reclamation", form);
            // Any success status counts as created, and the response body is not read.
            if (response.IsSuccessStatusCode)
            {

                return true;
            }
            else
            {
                _logger.LogError($"❌ Failed to create Reclamation. Détail: {response.ReasonPhrase}");
                return false;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError($"❌ Failed to create Reclamation. Détail: {ex.Message}");
            return false;
        }
    }
}
