/*
 * User control whose filter button click opens FilterPopup.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Metadata;
using Avalonia.Threading;
//\cond
namespace Eltador.Views.BuildingPerformance;
//\endcond
public partial class RoomFilter : UserControl
{
    public RoomFilter()
    {
        // Loads the control's markup, which the click handler relies on for FilterPopup.
        InitializeComponent();
    }

    private void FilterButton_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        FilterPopup.Open();
    }
}
