using Avalonia.Controls;

namespace Eltador.Views.Settings.Account;

/// <summary>
/// A web standalone export in the account's upload list: its project, date and link, with the
/// list's replace and delete commands for this export.
/// </summary>
public partial class WebStandaloneTile : UserControl
{
    public WebStandaloneTile()
    {
        this.InstallHyperlinkButtonUriNavigation();
        InitializeComponent();
    }
}
