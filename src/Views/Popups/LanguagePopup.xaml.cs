/*
 * Popup that lists three languages and passes the display name of the picked one to a
 * caller-supplied callback before closing. The row template is built in code and assigned before
 * the list is filled. The popup is its own binding context, so list bindings read the Languages
 * collection. Tapping outside the list closes the popup without calling back.
 */
using CommunityToolkit.Maui.Views;
using System.Collections.ObjectModel;
using APP_FENROTIA_SignalR.Model;
using System;

namespace APP_FENROTIA_SignalR.Views.Popups;

public partial class LanguagePopup : Popup
{
    /// <summary>
    /// Receives the display name, for example "Français", not a language code.
    /// </summary>
    private readonly Action<string> _onLanguageSelected;
    public ObservableCollection<LanguageItem> Languages { get; set; }

    public LanguagePopup(Action<string> onLanguageSelected)
	{
		InitializeComponent();
        LanguageList.ItemTemplate = CreateLanguageItemTemplate();
        // Initialize 
        Languages = new ObservableCollection<LanguageItem>
        {
            new LanguageItem { Name = "English", Flag = "uk.png" },
            new LanguageItem { Name = "Français", Flag = "france.png" },
            new LanguageItem { Name = "العربية", Flag = "morocco.png" }
        };

        _onLanguageSelected = onLanguageSelected;

        // Assigned after Languages is filled; the property raises no change notice, so binding
        // earlier would leave the list empty.
        BindingContext = this; // Set binding context
    }

    void OnLanguageSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // A cleared selection arrives as null and is ignored, so the callback runs only for a real
        // pick.
        if (e.SelectedItem is LanguageItem selectedLanguage)
        {
            // Execute the callback
            _onLanguageSelected?.Invoke(selectedLanguage.Name);

            // Close the popup
            Close();
        }
    }

    /// <summary>
    /// Closes without invoking the callback, so the caller sees no selection.
    /// </summary>
    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        Close();
    }

    // Row layout of a language entry: flag, name and a thin separator
    private static DataTemplate CreateLanguageItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var flagImage = new Image { HeightRequest = 30, WidthRequest = 30 };
            flagImage.SetBinding(Image.SourceProperty, new Binding("Flag"));

            var nameLabel = new Label { FontSize = 18, VerticalOptions = LayoutOptions.Center };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            // Name goes into the star column and fills the width left after the auto-sized flag
            // column.
            Grid.SetColumn(nameLabel, 1);

            var row = new Grid
            {
                Padding = new Thickness(5),
                ColumnSpacing = 5,
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star)
                }
            };
            row.Children.Add(flagImage);
            row.Children.Add(nameLabel);

            var separator = new BoxView { BackgroundColor = Colors.WhiteSmoke, HeightRequest = 1 };

            var container = new VerticalStackLayout();
            container.Children.Add(row);
            container.Children.Add(separator);

            // Wrapped in a ViewCell because a list's item template must produce cells, not bare
            // views.
            return new ViewCell { View = container };
        });
    }
}
