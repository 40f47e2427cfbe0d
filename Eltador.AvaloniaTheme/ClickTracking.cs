using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Eltador.AvaloniaTheme;

/// <summary>Asks for the click-tracking id of an element that has none set.</summary>
public class GenerateIdEventArgs : RoutedEventArgs
{
    public GenerateIdEventArgs() : base(ClickTracking.GenerateIdEvent)
    {
    }

    public string? Id { get; set; }
}

/// <summary>
/// Click-tracking ids: an element's <c>Id</c>, or, when it has none, the id its GenerateId handlers
/// give. A click on a button reports the id through <see cref="Clicked"/>.
/// </summary>
public static class ClickTracking
{
    public static readonly AttachedProperty<string?> IdProperty =
        AvaloniaProperty.RegisterAttached<Interactive, string?>("Id", typeof(ClickTracking));

    /// <summary>The property path (for example DataContext) whose value an id is generated from.</summary>
    public static readonly AttachedProperty<string?> BindingPathSourceProperty =
        AvaloniaProperty.RegisterAttached<Interactive, string?>("BindingPathSource", typeof(ClickTracking));

    public static readonly RoutedEvent<GenerateIdEventArgs> GenerateIdEvent =
        RoutedEvent.Register<GenerateIdEventArgs>("GenerateId", RoutingStrategies.Direct, typeof(ClickTracking));

    /// <summary>Matches the characters an id may not hold.</summary>
    public static readonly Regex IdentifierValidator = new("[^A-Za-z0-9_.-]", RegexOptions.Compiled);

    static ClickTracking()
    {
        Button.ClickEvent.AddClassHandler<Button>((button, _) => OnClicked(button), handledEventsToo: true);
    }

    /// <summary>Raised with the element and its id when a tracked button is clicked.</summary>
    public static event EventHandler<GenerateIdEventArgs>? Clicked;

    public static string? GetId(Interactive element) => element.GetValue(IdProperty);

    public static void SetId(Interactive element, string? id) => element.SetValue(IdProperty, id);

    public static string? GetBindingPathSource(Interactive element) => element.GetValue(BindingPathSourceProperty);

    public static void SetBindingPathSource(Interactive element, string? path) => element.SetValue(BindingPathSourceProperty, path);

    public static void AddGenerateIdHandler(Interactive element, EventHandler<GenerateIdEventArgs> handler) =>
        element.AddHandler(GenerateIdEvent, handler);

    public static void RemoveGenerateIdHandler(Interactive element, EventHandler<GenerateIdEventArgs> handler) =>
        element.RemoveHandler(GenerateIdEvent, handler);

    /// <summary>The element's id: its Id, else the generated one, else one from its BindingPathSource value.</summary>
    public static string? ResolveId(Interactive element)
    {
        var id = GetId(element);
        if (!string.IsNullOrEmpty(id))
        {
            return id;
        }

        var args = new GenerateIdEventArgs { Source = element };
        element.RaiseEvent(args);
        if (!string.IsNullOrEmpty(args.Id))
        {
            return args.Id;
        }

        var path = GetBindingPathSource(element);
        if (path is not null)
        {
            var value = element.GetType().GetProperty(path)?.GetValue(element);
            return value is null ? null : IdentifierValidator.Replace(value.ToString()!, string.Empty);
        }

        return null;
    }

    private static void OnClicked(Button button)
    {
        var id = ResolveId(button);
        if (id is not null)
        {
            Clicked?.Invoke(button, new GenerateIdEventArgs { Id = id, Source = button });
        }
    }

    /// <summary>Adds a GenerateId handler that is removed after it has run once.</summary>
    public static void AddGenerateIdHandler_Once(this Interactive element, EventHandler<GenerateIdEventArgs> handler)
    {
        EventHandler<GenerateIdEventArgs>? once = null;
        once = (sender, e) =>
        {
            ClickTracking.RemoveGenerateIdHandler(element, once!);
            handler(sender, e);
        };
        ClickTracking.AddGenerateIdHandler(element, once);
    }
}
