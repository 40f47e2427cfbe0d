namespace Eltador.AvaloniaTheme.Tests;

/// <summary>A window that binds Save the way the views do: in XAML, with handlers in code.</summary>
public partial class CommandWindow : EltadorWindow
{
    public CommandWindow()
    {
        InitializeComponent();
    }

    public bool CanSave { get; set; }

    public List<object?> Saved { get; } = new();

    private void Save_Executed(object? sender, ExecutedRoutedEventArgs e) => Saved.Add(e.Parameter);

    private void Save_CanExecute(object? sender, CanExecuteRoutedEventArgs e) => e.CanExecute = CanSave;
}
