/*
 * Fills the dialog's body with a localized message in the current UI culture, and the OK button
 * only closes the window.
 */
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Chaos.NotificationManager;


public partial class NonServiceStartErrorDialog : Window
{
    public NonServiceStartErrorDialog()
    {
        InitializeComponent();
        BodyText.Text = LocalisedStringExtension.GetString(LocalisedStringKey.NotificationManagerUserInterface_NonServiceStartErrorDialog_Body, CultureInfo.CurrentUICulture);
    }
    
    private void OK_Click(object sender, RoutedEventArgs e) => Close();
}
