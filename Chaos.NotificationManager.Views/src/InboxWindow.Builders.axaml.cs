/*
 * Supplies factory methods that each turn a service provider into a markup context and return one
 * finished object for the inbox window: a brush, a button theme, a text header, a context menu or
 * a notification template. Values from markup extensions pass through SetOrBind, which binds them
 * when they arrive as bindings and sets them directly otherwise. Objects with behaviour take their
 * event handlers from the context's root object, so menu clicks and header tree events all reach
 * that one window instance. No factory shares state with another, so each can be called on its
 * own.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;
using Chaos.Eris.Avalonia;
namespace Chaos.NotificationManager;

public partial class InboxWindow : NotificationWindow
{
    private partial class InboxWindowBuilders
    {
        /// <summary>
        /// A static resource is looked up once, when the value is provided, so this brush does not
        /// follow later changes to the resource.
        /// </summary>
        public static object CreateStaticBrushResource(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            return new StaticResourceExtension { ResourceKey = BrushKeys.TextTertiary }.ProvideValue(context);
        }

        /// <summary>
        /// Starts from the default Button theme and replaces foreground and background with dynamic
        /// resources, which keep following resource changes after load.
        /// </summary>
        public static object CreateButtonControlTheme(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            var theme = new ControlTheme(typeof(Button))
            {
                BasedOn = (ControlTheme)new StaticResourceExtension(typeof(Button)).ProvideValue(context),
            };

            // Matches the button itself only while it is not pressed, so when pressed neither
            // child style applies and the base theme's pressed look shows.
            var notPressedStyle = new Style(x => x.Nesting().Not(y => y.Class(":pressed")));
            notPressedStyle.Setters.Add(new Setter(
                TemplatedControl.ForegroundProperty,
                new DynamicResourceExtension(BrushKeys.TextSecondary).ProvideValue(context)));
            notPressedStyle.Setters.Add(new Setter(
                TemplatedControl.BackgroundProperty,
                new DynamicResourceExtension(BrushKeys.ControlBackground).ProvideValue(context)));
            theme.Children.Add(notPressedStyle);

            // Added after the not-pressed style, so over an unpressed button both styles match and
            // this later background wins.
            var hoverStyle = new Style(x => x.Nesting().Class(":pointerover").Not(y => y.Class(":pressed")));
            hoverStyle.Setters.Add(new Setter(
                TemplatedControl.BackgroundProperty,
                new DynamicResourceExtension(BrushKeys.ControlBackgroundHover).ProvideValue(context)));
            theme.Children.Add(hoverStyle);

            return theme;
        }

        public static object CreateSecondaryBrushResource(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            return new StaticResourceExtension { ResourceKey = BrushKeys.TextSecondary }.ProvideValue(context);
        }

        /// <summary>
        /// Derives from the default Button theme but adds no setters, so buttons using it look like
        /// stock buttons.
        /// </summary>
        public static object CreateButtonBaseTheme(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            return new ControlTheme(typeof(Button))
            {
                BasedOn = (ControlTheme)new StaticResourceExtension(typeof(Button)).ProvideValue(context),
            };
        }

        public static object CreateSectionHeaderText(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            var header = new TextBlock();
            header.Classes.Add("SectionHeader");
            // A localised string may come back as a binding rather than a fixed value, which is
            // why SetOrBind decides how to apply it.
            SetOrBind(header, TextBlock.TextProperty, new LocalisedStringExtension(LocalisedStringKey.Earlier).ProvideValue(context));
            return header;
        }

        public static object CreateNotificationAgeText(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            var root = context.RootObject;
            var ageText = new TextBlock();
            ageText.Classes.Add("SectionHeader");

            // No path is given, so the binding reads the data context itself, and DateConverter
            // gets the localised today text and the window culture; "M" is the .NET month-and-day
            // format.
            var binding = new Binding
            {
                Converter = DateConverter.Instance,
                ConverterParameter = new LocalisedStringExtension(LocalisedStringKey.Today).ProvideValue(context),
                ConverterCulture = (CultureInfo)new WindowCultureExtension().ProvideValue(context),
                StringFormat = "M",
            };
            ageText.Bind(TextBlock.TextProperty, binding);

            // Both handlers belong to the root window, so every header built here reports to that
            // window when it joins or leaves the logical tree.
            ageText.AttachedToLogicalTree += root.SectionHeaderRun_Attached;
            ageText.DetachedFromLogicalTree += root.NotificationAgeControl_Detached;
            return ageText;
        }

        public static object CreateNotificationContextMenu(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            var root = context.RootObject;
            // OverlayDismissEventPassThrough lets the click that closes the flyout also reach the
            // control beneath it.
            var menu = new MenuFlyout
            {
                Placement = PlacementMode.BottomEdgeAlignedRight,
                ShowMode = FlyoutShowMode.Transient,
                OverlayDismissEventPassThrough = true,
            };

            var markAsReadItem = new MenuItem();
            menu.Items.Add(markAsReadItem);
            SetOrBind(markAsReadItem, HeaderedSelectingItemsControl.HeaderProperty, new LocalisedStringExtension(LocalisedStringKey.MarkAsRead).ProvideValue(context));
            SetOrBind(markAsReadItem, MenuItem.IconProperty, new ErisIconExtension(IconKeys.Check).ProvideValue(context));
            markAsReadItem.Click += root.MarkNotificationAsRead;
            // Reads the notification's LocalState and disables the item when that state equals
            // LocalState.Read, so a notification that is already read cannot be marked again.
            markAsReadItem.Bind(InputElement.IsEnabledProperty, new Binding("LocalState")
            {
                Converter = ObjectConverters.NotEqual,
                ConverterParameter = LocalState.Read,
            });

            menu.Items.Add(new Separator());

            var snoozeHeaderItem = new MenuItem();
            menu.Items.Add(snoozeHeaderItem);
            // The SnoozeOption class is shared by this label, both snooze choices and the
            // following separator, so one style can target the whole group.
            snoozeHeaderItem.Classes.Add("SnoozeOption");
            // Disabled, without a click handler and painted with the disabled text brush, this
            // entry only labels the two snooze choices below it.
            snoozeHeaderItem.IsEnabled = false;
            SetOrBind(snoozeHeaderItem, HeaderedSelectingItemsControl.HeaderProperty, new LocalisedStringExtension(LocalisedStringKey.Snooze).ProvideValue(context));
            SetOrBind(snoozeHeaderItem, MenuItem.IconProperty, new ErisIconExtension(IconKeys.Clock).ProvideValue(context));
            snoozeHeaderItem.Bind(TemplatedControl.ForegroundProperty, new DynamicResourceExtension(BrushKeys.TextDisabled).ProvideValue(context));

            var snoozeOneHourItem = new MenuItem();
            menu.Items.Add(snoozeOneHourItem);
            snoozeOneHourItem.Classes.Add("SnoozeOption");
            SetOrBind(snoozeOneHourItem, HeaderedSelectingItemsControl.HeaderProperty, new LocalisedStringExtension(LocalisedStringKey.SnoozeOneHour).ProvideValue(context));
            snoozeOneHourItem.Click += root.SnoozeOneHour;

            var snoozeTomorrowItem = new MenuItem();
            menu.Items.Add(snoozeTomorrowItem);
            snoozeTomorrowItem.Classes.Add("SnoozeOption");
            SetOrBind(snoozeTomorrowItem, HeaderedSelectingItemsControl.HeaderProperty, new LocalisedStringExtension(LocalisedStringKey.SnoozeTomorrow).ProvideValue(context));
            snoozeTomorrowItem.Click += root.SnoozeTomorrow;

            var snoozeSeparator = new Separator();
            menu.Items.Add(snoozeSeparator);
            snoozeSeparator.Classes.Add("SnoozeOption");

            var deleteItem = new MenuItem();
            menu.Items.Add(deleteItem);
            SetOrBind(deleteItem, MenuItem.IconProperty, new ErisIconExtension(IconKeys.Delete).ProvideValue(context));
            SetOrBind(deleteItem, HeaderedSelectingItemsControl.HeaderProperty, new LocalisedStringExtension(LocalisedStringKey.Delete).ProvideValue(context));
            // Like the other actions, delete is handled on the root window, which receives the
            // clicked item as the event sender.
            deleteItem.Click += root.DeleteNotification;

            return menu;
        }

        public static object CreateNotificationItemTemplate(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            // The content is not built here; the deferred factory calls BuildContent with the
            // captured context each time the template creates a control for a Notification.
            return new DataTemplate
            {
                DataType = typeof(Notification),
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(BuildContent, context),
            };
        }

        /// <summary>
        /// Lets callers apply a markup extension's result without knowing whether it is a plain
        /// value or a binding.
        /// </summary>
        private static void SetOrBind(AvaloniaObject target, AvaloniaProperty property, object value)
        {
            // A binding must be attached with Bind; passing it to SetValue would not make it
            // update.
            if (value is IBinding binding)
            {
                target.Bind(property, binding);
            }
            else
            {
                target.SetValue(property, value);
            }
        }
    }
}
