/*
 * Declares the picker that returns the file the user chose.
 */
namespace APP_FENROTIA_SignalR.Services.FilePickers
{
    public interface IFilePickerService
    {
        Task<FileResult> SelectFileAsync();
    }
}
