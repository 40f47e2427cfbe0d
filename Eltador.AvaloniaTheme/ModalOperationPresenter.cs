/*
 * Shows itself, takes hit testing and takes focus only while its ModalOperation property holds an
 * operation, and hides again when the property is cleared. The static constructor routes every
 * change of that property to Update, and the instance constructor runs Update once so a new
 * presenter starts hidden.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace Eltador.AvaloniaTheme;

/// <summary>
/// Covers the area it is placed over while <see cref="ModalOperation"/> is set: the cover takes all
/// pointer and key input and shows the operation's title, content and cancel button.
/// </summary>
public class ModalOperationPresenter : TemplatedControl
{
    public static readonly StyledProperty<ModalOperation?> ModalOperationProperty =
        AvaloniaProperty.Register<ModalOperationPresenter, ModalOperation?>(nameof(ModalOperation));

    public static readonly StyledProperty<bool> ShowTitleProperty =
        AvaloniaProperty.Register<ModalOperationPresenter, bool>(nameof(ShowTitle), true);

    public static readonly StyledProperty<bool> FadeInProperty =
        AvaloniaProperty.Register<ModalOperationPresenter, bool>(nameof(FadeIn), true);

    static ModalOperationPresenter()
    {
        // Registered once for the class, so each presenter reacts to changes of its own property.
        ModalOperationProperty.Changed.AddClassHandler<ModalOperationPresenter>((presenter, _) => presenter.Update());
    }

    public ModalOperationPresenter()
    {
        Update();
    }

    public ModalOperation? ModalOperation
    {
        get => GetValue(ModalOperationProperty);
        set => SetValue(ModalOperationProperty, value);
    }

    public bool ShowTitle
    {
        get => GetValue(ShowTitleProperty);
        set => SetValue(ShowTitleProperty, value);
    }

    public bool FadeIn
    {
        get => GetValue(FadeInProperty);
        set => SetValue(FadeInProperty, value);
    }

    private void Update()
    {
        var active = ModalOperation is not null;
        // Visibility, hit testing and focusability all follow the same flag, so a hidden presenter
        // takes no input.
        IsVisible = active;
        IsHitTestVisible = active;
        Focusable = active;
        if (active)
        {
            // Moving focus to the cover keeps key input away from the elements underneath it.
            Focus();
        }
    }
}
