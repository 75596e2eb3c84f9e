/*
 * Loads the XAML style resource dictionary through its generated InitializeComponent.
 */
namespace APP_FENROTIA_SignalR.Resources.Styles;

public partial class Styles : ResourceDictionary
{
    public Styles()
    {
        InitializeComponent();
    }
}
