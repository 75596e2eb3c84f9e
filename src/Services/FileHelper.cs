using APP_FENROTIA_SignalR.Services.FilePickers;
using APP_FENROTIA_SignalR.ViewModel.Reclamation;

namespace APP_FENROTIA_SignalR.Services;

/// <summary>Attaches a picked file to the complaint form and shows its preview.</summary>
public class FileHelper
{
    public void HandleSelectedFile(FileResult file, ReclamationViewModel vm)
    {
        if (file == null) return;
        vm.Reclamation.File = new AttachedFile(File.ReadAllBytes(file.FullPath), file.FileName, file.ContentType);
        vm.FileName = file.FileName;
        new DocDownloadService().OpenFile(file, vm);
    }
}
