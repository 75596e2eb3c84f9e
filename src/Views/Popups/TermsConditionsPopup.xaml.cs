/*
 * Popup that shows terms and conditions in one of three language sections, chosen from the stored
 * language preference. It also opens mail, web and phone links tapped inside it. The preference is
 * read once in the constructor, so the section shown does not follow later changes until a new
 * popup is built. Each link handler takes its target from the tap parameter, hands it to the
 * platform launcher and logs any failure to the console instead of throwing.
 */
using System;
using System.Net.Mail;
using CommunityToolkit.Maui.Views;
using APP_FENROTIA_SignalR.Interfaces.Storage;

namespace APP_FENROTIA_SignalR.Views.Popups;

public partial class TermsConditionsPopup : Popup
{
    private readonly IStorageService _storageService;
    public TermsConditionsPopup(IStorageService storageService)
    {
        InitializeComponent();
        _storageService = storageService;
        getLanguage();
    }

    private async void CloseButton_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // Disposal errors are caught here because an exception escaping an async void handler
            // cannot be caught by any caller.
            await this.CloseAsync(); // Close the popup safely
        }
        catch (ObjectDisposedException ex)
        {
            Console.WriteLine("Popup already disposed: " + ex.Message);
        }
    }

    private async void OpenMail_Tapped(object sender, TappedEventArgs e)
    {
        if (e.Parameter is string email && !string.IsNullOrWhiteSpace(email))
        {
            try
            {
                await Launcher.Default.OpenAsync($"mailto:{email}");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error opening mail: " + ex.Message);
            }
        }
    }

    private async void OpenUrl_Tapped(object sender, TappedEventArgs e)
    {
        if (e.Parameter is string url && !string.IsNullOrWhiteSpace(url))
        {
            try
            {
                // new Uri throws for malformed or relative text, and that is logged by the catch
                // below.
                await Launcher.Default.OpenAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error opening link: " + ex.Message);
            }
        }
    }

    private async void OpenPhone_Tapped(object sender, TappedEventArgs e)
    {
        if (e.Parameter is string phoneNumber && !string.IsNullOrWhiteSpace(phoneNumber))
        {
            try
            {
                await Launcher.Default.OpenAsync(new Uri($"tel:{phoneNumber}"));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error opening phone: " + ex.Message);
            }
        }
    }

    void SetLanguageVisibility(string language)
    {
        // Any value other than fr, en or ar hides all three sections.
        FrenchSection.IsVisible = language == "fr";
        EnglishSection.IsVisible = language == "en";
        ArabicSection.IsVisible = language == "ar";
    }
    void getLanguage()
    {
        // Falls back to French when no language has been stored.
        string language = _storageService.GetPreference("language", "fr");//Get Language
        SetLanguageVisibility(language);

        // Only Arabic switches the body to right-to-left.
        body.FlowDirection = language == "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
    }
}
