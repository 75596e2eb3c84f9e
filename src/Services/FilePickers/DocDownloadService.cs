/*
 * Chooses how a picked file is shown in the reclamation view model, based on its file name suffix.
 * Two suffixes lead to a streamed image preview. Two others take a path that clears the image. Any
 * other suffix clears the preview and shows a rejection alert. Both accepted paths store the file
 * name on the view model and announce it with an alert.
 */
using APP_FENROTIA_SignalR.ViewModel.Reclamation;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System;
using System.Threading.Tasks;

namespace APP_FENROTIA_SignalR.Services.FilePickers
{
    
        public class DocDownloadService
        {
            /// <summary>
            /// The method is async void, so the caller can't await it or catch its exceptions.
            /// </summary>
            public async void OpenFile(FileResult fileResult, ReclamationViewModel viewModel)
            {
              
                // Matching is case-insensitive and looks only at the name suffix, not at the file
                // contents.
                if (fileResult.FileName.EndsWith(a.hi.닁뉥(), StringComparison.OrdinalIgnoreCase) ||
                    fileResult.FileName.EndsWith(a.hi.닁늗(), StringComparison.OrdinalIgnoreCase))
                {
                    await OpenImageFileAsync(fileResult, viewModel);
                }
                else if (fileResult.FileName.EndsWith(a.hi.닁늌(), StringComparison.OrdinalIgnoreCase) ||
                    fileResult.FileName.EndsWith(a.hi.닁늷(), StringComparison.OrdinalIgnoreCase))
                {
                    OpenPdfFile(fileResult, viewModel);
                }
                else
                {
                    // Clearing the image first keeps a previous preview from staying visible next
                    // to the rejection alert.
                    viewModel.SelectedImage = null;
                    await viewModel.ShowAlert(a.hi.닁뉑(), a.hi.닁뉽());
                }
            }

            private async Task OpenImageFileAsync(FileResult fileResult, ReclamationViewModel viewModel)
            {
                // The image source opens a fresh stream of the file each time it is read.
                viewModel.SelectedImage = ImageSource.FromStream(_ => fileResult.OpenReadAsync());
                viewModel.FileName = fileResult.FileName;
                await viewModel.ShowAlert(a.hi.닁늊(), a.hi.닁늈() + fileResult.FileName);
                
            }
            private void OpenPdfFile(FileResult fileResult, ReclamationViewModel viewModel)
            {
                viewModel.SelectedImage = null;
                viewModel.FileName = fileResult.FileName;
                // This alert task isn't awaited, so the method returns before the alert is
                // dismissed.
                viewModel.ShowAlert(a.hi.뉱늎(), a.hi.뉱늝() + fileResult.FileName);
            }
        }
    }
