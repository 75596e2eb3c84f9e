/*
 * Opens the platform file picker restricted to JPEG, PNG and PDF files and returns the chosen
 * file.
 */
using APP_FENROTIA_SignalR.Resources.Strings;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using CommunityToolkit.Maui.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace APP_FENROTIA_SignalR.Services.FilePickers
{
    
        public class FilePickerService : IFilePickerService
        {
            public async Task<FileResult> SelectFileAsync()
            {
                // Each platform needs its own type format: uniform type identifiers on iOS, MIME
                // types on Android and extensions on Windows. Platforms not listed get no entry.
                var fileTypes = new Dictionary<DevicePlatform, IEnumerable<string>>
            {
                { DevicePlatform.iOS, ["public.jpeg", "public.png", "public.jpg", "public.pdf"] },
                { DevicePlatform.Android, ["image/jpeg", "image/png", "image/jpg", "application/pdf"] },
                { DevicePlatform.WinUI, [".jpeg", ".png", ".jpg", ".pdf"] }
                
            };

                var pickerFileType = new FilePickerFileType(fileTypes);

                var pickOptions = new PickOptions
                {
                    PickerTitle = a.hi.닍늮(),
                    FileTypes = pickerFileType
                };

                // The result is null when the user cancels, which callers must handle.
                return await FilePicker.Default.PickAsync(pickOptions);
            }
        }
    }
