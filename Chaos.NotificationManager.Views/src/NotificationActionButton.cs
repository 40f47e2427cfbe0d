/*
 * A button driven by its Action property. Whenever the action changes, it takes its label from the
 * action in the culture given by the service provider. It becomes the default button for primary
 * actions and gets the :link pseudo-class for link actions.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Markup.Xaml;
using Chaos.Eris.Avalonia;
using Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager;

[PseudoClasses(":link")]
internal class NotificationActionButton : Chaos.Eris.Avalonia.Button
{
    private readonly IServiceProvider serviceProvider;
    public static readonly StyledProperty<NotificationAction?> ActionProperty =
        AvaloniaProperty.Register<NotificationActionButton, NotificationAction?>(nameof(Action));
    
    public NotificationActionButton(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
    }

    public NotificationAction? Action => GetValue(ActionProperty);
    
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        // A null action clears the label, leaves the button non-default and removes :link.
        if (change.Property == ActionProperty)
        {
            Content = Action?.Label[serviceProvider.GetCulture()];
            IsDefault = Action?.IsPrimary ?? false;
            PseudoClasses.Set(":link", Action?.Kind == NotificationActionKind.Link);
        }
        
        base.OnPropertyChanged(change);
    }
}
