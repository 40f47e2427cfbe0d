using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Collaboration.BimTrack;

namespace Eltador.Views.Collaboration;

public partial class CollaborationIssueBimTrackView : CollaborationUserControl
{
  /// <summary>
  /// Shared instance so XAML can reference it via x:Static; the ConverterParameter names the
  /// property to sort by, e.g. Name or Order.
  /// </summary>
  public static readonly IValueConverter CollectionSortConverter = new CollectionSorter();

  /// <summary>
  /// Design-time view model - only invoked by the XAML designer
  /// </summary>
  [Obsolete("This method is required by the Avalonia designer and must not be called directly.")]
  public CollaborationIssueBimTrackView()
  {
    Issue = null!;

    InitializeComponent();
  }

  /// <summary>
  /// Do not call directly - internal use only.<br/>
  /// Use the AutoFac container to resolve this constructor instead.
  /// </summary>
  /// <param name="viewModel">The view model associated with this view.</param>
  [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.")]
  public CollaborationIssueBimTrackView(CollaborationIssueViewModel viewModel)
  {
    // The cast throws if the view model's issue is not a BimTrackIssue.
    Issue = (BimTrackIssue)viewModel.Issue;
    DataContext = viewModel;

    InitializeComponent();

    // Checking the matching radio button raises Checked, which writes IsRestricted back with the
    // value it already holds.
    ToggleButton? restrictedOrUnrestrictedRadioButton = Issue.IsRestricted
      ? RadioButtonRestricted
      : RadioButtonUnrestricted;
    restrictedOrUnrestrictedRadioButton.IsChecked = true;

    // Focus is deferred to Loaded because the title box cannot take focus before it is attached.
    Loaded += (_, _) => SetFocusElement(TitleText);
  }

  private void VisibilityRadioButton_Checked(object? sender, RoutedEventArgs e)
  {
    // Both radio buttons share this handler; only the restricted button sets true.
    Issue.IsRestricted = ReferenceEquals(sender, RadioButtonRestricted);
    e.Handled = true;
  }

  private class CollectionSorter : IValueConverter
  {
    public object? Convert(
      object? value,
      Type? targetType,
      object? parameter,
      CultureInfo? culture
    )
    {
      // Non-enumerable or null input yields UnsetValue, so the binding falls back to its default.
      if (value is not IEnumerable enumerable)
        return AvaloniaProperty.UnsetValue;

      string? propertyName = parameter as string;

      // A null property value sorts first; a missing property name throws on the
      // null-forgiving access.
      return enumerable
        .Cast<object>()
        .OrderBy(o =>
          string.IsNullOrEmpty(propertyName)
            ? o
            : o.GetType().GetProperty(propertyName)!.GetValue(o)
        )
        .ToArray();
    }

    public object? ConvertBack(
      object? value,
      Type? targetType,
      object? parameter,
      CultureInfo? culture
    ) =>
      throw new NotSupportedException();
  }
}
