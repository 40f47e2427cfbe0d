/*
 * Shows a pop-up list of documents from the view model and closes once the user picks one or the
 * window loses focus. List items flagged with the attached property get pointer and key handlers
 * from the enclosing window once they are loaded. A click, or Tab, Return or Space, awaits
 * RendererAction and passes the item's content to the view model only if that returns true. The
 * window then closes. On Windows and macOS it opens at the mouse cursor.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using WindowsInterop = Eltador.AvaloniaTheme.WindowsInterop;
using Eltador.Cad.Documents;
using Eltador.Localization;
using Eltador.MacInterop.CoreGraphics;
using Eltador.ViewModels;
namespace Eltador.Views;

public partial class DocumentSelectWindow : EltadorWindow
{
    /// <summary>
    /// Setting this to true on a ListBoxItem wires that item to the enclosing window's selection
    /// handlers.
    /// </summary>
    public static readonly AttachedProperty<bool> IsDocumentItemProperty =
        AvaloniaProperty.RegisterAttached<ListBoxItem, bool>( "IsDocumentItem",
            typeof( DocumentSelectWindow ) );
    private readonly DocumentSelectViewModel _viewModel;
    /// <summary>
    /// The default returns true, so selection goes ahead unless the caller replaces it.
    /// </summary>
    public Func<Task<bool>> RendererAction { get; set; } = () => Task.FromResult( true );

    public static bool GetIsDocumentItem( ListBoxItem obj )
    {
        return obj.GetValue( IsDocumentItemProperty );
    }

    public static void SetIsDocumentItem( ListBoxItem obj, bool value )
    {
        obj.SetValue( IsDocumentItemProperty, value );
    }

    static DocumentSelectWindow()
    {
        IsDocumentItemProperty.Changed.AddClassHandler<ListBoxItem>( OnListBoxItemLoaded );
    }

    /// <summary>
    /// Handlers are added on Loaded because the ancestor window can only be found once the item is
    /// in the visual tree.
    /// </summary>
    private static void OnListBoxItemLoaded( ListBoxItem item, AvaloniaPropertyChangedEventArgs e )
    {
        if ( e.GetNewValue<bool>() )
        {
            item.Loaded += ( _, _ ) =>
            {
                var parent = item.FindAncestorOfType<DocumentSelectWindow>();
                if ( parent is not null )
                {
                    // The final true makes these handlers run even for events the ListBox has
                    // already marked handled.
                    item.AddHandler( InputElement.PointerPressedEvent, parent.OnDocumentSelectEvent,
                        RoutingStrategies.Direct | RoutingStrategies.Bubble, true );
                    item.AddHandler( InputElement.KeyDownEvent, parent.OnListItemKeyDown,
                        RoutingStrategies.Direct | RoutingStrategies.Bubble, true );
                }
            };
        }
    }

    [Obsolete( "Do not construct this object directly. Resolve it from an AutoFac container instead.", true )]
    public DocumentSelectWindow()
    {
        DataContext = _viewModel = AvaloniaContext.Current.Resolve<DocumentSelectViewModel>();
        _viewModel.ReloadDocuments();

        // On other platforms Position stays unchanged.
        var point = new WindowsInterop.User32.POINT();
        if ( OperatingSystem.IsWindows() )
        {
            WindowsInterop.User32.GetCursorPos( ref point );
            Position = new PixelPoint( point.X, point.Y );
        }
        else if ( OperatingSystem.IsMacOS() )
        {
            var evt = new Event( null );
            var cursorLocation = evt.Location;
            // Cursor coordinates are truncated, so 120.7 becomes 120.
            Position = new PixelPoint( ( int ) cursorLocation.X, ( int ) cursorLocation.Y );
        }

        InitializeComponent();
    }



    private void OnListItemKeyDown( object? sender, KeyEventArgs e )
    {
        switch ( e.Key )
        {
            // Tab, Return and Space act like a click; other keys are ignored.
            case Key.Tab:
            case Key.Return:
            case Key.Space:
                OnDocumentSelectEvent( sender, e );
                break;
        }
    }

    private async void OnDocumentSelectEvent( object? sender, EventArgs e )
    {
        if ( await RendererAction() )
        {
            // The sender is cast to ListBoxItem, so this handler must only be attached to list
            // items.
            _viewModel.SelectDocument( ( ICadDocument? )( ( ListBoxItem )sender! ).Content );
        }
        // The window closes whether or not a document was selected.
        Close();
    }

    protected override void OnPropertyChanged( AvaloniaPropertyChangedEventArgs change )
    {
        base.OnPropertyChanged( change );
        // Losing activation, for example by clicking outside, dismisses the window.
        if ( change.Property == IsActiveProperty && !IsActive )
        {
            Close();
        }
    }
}
