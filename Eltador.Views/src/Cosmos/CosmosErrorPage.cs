using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;

namespace Eltador.Views.Cosmos;

/// <summary>
/// The message shown where the online catalogue would be while it is not reachable: it shows while
/// the content controls beside it in its panel are empty.
/// </summary>
public partial class CosmosErrorPage : UserControl
{
    public CosmosErrorPage()
    {
        Content = new TextBlock
        {
            Text = Localization.Cosmos.CosmosBrowser_Unavailable_Text,
            TextWrapping = Avalonia.Media.TextWrapping.Wrap,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            MaxWidth = 360,
        };
    }

    protected override void OnAttachedToLogicalTree(Avalonia.LogicalTree.LogicalTreeAttachmentEventArgs e)
    {
        base.OnAttachedToLogicalTree(e);
        if (Parent is Panel panel)
        {
            foreach (var section in panel.Children.OfType<ContentControl>().Where(c => c != this))
            {
                section.PropertyChanged += (_, change) =>
                {
                    if (change.Property == ContentProperty)
                    {
                        UpdateVisibility(panel);
                    }
                };
            }
            UpdateVisibility(panel);
        }
    }

    private void UpdateVisibility(Panel panel) =>
        IsVisible = panel.Children.OfType<ContentControl>().Where(c => c != this).All(c => c.Content is null);
}
