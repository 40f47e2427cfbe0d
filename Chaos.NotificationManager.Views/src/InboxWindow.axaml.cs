/*
 * Builds the inbox window's whole control tree in code. It sets fixed window chrome, registers
 * lazily built templates as resources, then fills a four-row grid with a tab control of
 * notification sections, a separator and a footer holding two buttons. Tab headers and contents
 * bind by property name to the window's data context. Styles swap templates by class: "Empty" is
 * set when a section has no items, and "DisplayCount" marks tabs that show a count. Named controls
 * go into a local name scope that is attached after EndInit, and SetValueOrBind accepts
 * markup-extension results that are either plain values or bindings.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Platform;
using Avalonia.Styling;
using Chaos.Eris.Avalonia;
using System;
using ErisButton = Chaos.Eris.Avalonia.Button;

namespace Chaos.NotificationManager
{
    public partial class InboxWindow : NotificationWindow
    {
        private static void InitializeWindow(IServiceProvider serviceProvider, InboxWindow window)
        {
            var nameScope = new NameScope();

            // All setup runs between BeginInit and EndInit, so the window does not count as
            // initialised until the tree below is complete.
            window.BeginInit();

            window.Width = 360d;
            window.MaxHeight = 800d;
            window.CanResize = false;
            window.CanMinimize = false;
            window.CanMaximize = false;
            window.ShowInTaskbar = false;
            window.Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://Chaos.NotificationManager.Views/chaos.ico")));
            window.Deactivated += window.OnDeactivated;
            // ProvideValue may hand back a binding or a plain value, so SetValueOrBind applies
            // whichever one arrives.
            SetValueOrBind(window, Window.TitleProperty, new LocalisedStringExtension(LocalisedStringKey.InboxTitle).ProvideValue(serviceProvider));
            window.Bind(TemplatedControl.BackgroundProperty, new DynamicResourceExtension(BrushKeys.SurfaceBackground));

            // AddDeferred runs each factory only when the key is first looked up. The indexer
            // reads further down force the two section templates to be created at that point.
            window.Resources.AddDeferred("PopulatedNotificationsSectionTemplate", _ => InboxWindowBuilders.BuildDataTemplate(serviceProvider));
            window.Resources.AddDeferred("NotificationOverflowMenu", _ => InboxWindowBuilders.CreateNotificationContextMenu(serviceProvider));
            window.Resources.AddDeferred("EmbeddedNotification", _ => InboxWindowBuilders.CreateNotificationItemTemplate(serviceProvider));
            window.Resources.AddDeferred("EmptyNotificationSectionTemplate", _ => InboxWindowBuilders.BuildSectionTemplate(serviceProvider));

            // This template applies to any NotificationAction shown by a presenter inside the
            // window, so each action object is rendered as a button from BuildActionButton.
            window.DataTemplates.Add(new FuncDataTemplate<NotificationAction>((_, _) => (Control)InboxWindowBuilders.BuildActionButton(serviceProvider)));

            // Row 0 is left empty by this code. Row 1 is star-sized, so the tabs take whatever
            // height remains under the 800 MaxHeight, and rows 2 and 3 hold the separator and the
            // footer.
            var rootGrid = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,*,Auto,Auto")
            };
            window.Content = rootGrid;

            // Notification sections
            var tabControl = new TabControl();
            rootGrid.Children.Add(tabControl);
            Grid.SetRow(tabControl, 1);
            // The control is already in the window's tree here, so the lookup can reach the window
            // and application resources. If the key is missing or is not a ControlTheme, `as`
            // yields null and the default container theme stays.
            tabControl.ItemContainerTheme = tabControl.FindResource("TabItemPrimaryTheme") as ControlTheme;
            tabControl.SelectionChanged += window.NotificationSections_SelectionChanged;
            tabControl.Template = new FuncControlTemplate<TabControl>((_, _) => (Control)InboxWindowBuilders.BuildNotificationLayout(serviceProvider));
            tabControl.ItemsPanel = new FuncTemplate<Panel?>(() => (Panel)InboxWindowBuilders.BuildSeparatedItemsPanel(serviceProvider));

            var tabItemStyle = new Style(x => x.OfType<TabItem>());
            tabItemStyle.Setters.Add(new Setter(HeaderedContentControl.HeaderTemplateProperty,
                new FuncDataTemplate<NotificationSection>((_, _) => (Control)InboxWindowBuilders.BuildBoundTextBlock(serviceProvider))));
            tabItemStyle.Setters.Add(new Setter(ErisTheme.TextRoleProperty, (TextRole?)TextRole.TabHeader));
            tabItemStyle.Setters.Add(new Setter(ContentControl.ContentTemplateProperty, window.Resources["PopulatedNotificationsSectionTemplate"]));
            // The binding is relative to the TabItem itself. "!" negates Content.HasItems, so the
            // Empty class is present exactly when the bound section has no items. For example, an
            // UnreadNotifications section with HasItems false gets Empty, and emptyStyle then
            // swaps in the empty-section template.
            tabItemStyle.Setters.Add(new Setter(StyledElementExtensions.GetClassProperty("Empty"),
                new Binding("!Content.HasItems") { RelativeSource = new RelativeSource(RelativeSourceMode.Self) }));

            var emptyStyle = new Style(x => x.Nesting().Class("Empty"));
            emptyStyle.Setters.Add(new Setter(ContentControl.ContentTemplateProperty, window.Resources["EmptyNotificationSectionTemplate"]));
            tabItemStyle.Children.Add(emptyStyle);

            // The count header is used only on DisplayCount tabs that are not Empty. An unread tab
            // with zero items therefore keeps the plain header, and the All tab never shows a
            // count because it lacks the class.
            var countStyle = new Style(x => x.Nesting().Class("DisplayCount").Not(y => y.Class("Empty")));
            countStyle.Setters.Add(new Setter(HeaderedContentControl.HeaderTemplateProperty,
                new FuncDataTemplate<NotificationSection>((_, _) => (Control)InboxWindowBuilders.BuildTextStack(serviceProvider))));
            tabItemStyle.Children.Add(countStyle);

            tabControl.Styles.Add(tabItemStyle);

            var allTab = new TabItem();
            tabControl.Items.Add(allTab);
            allTab.Bind(HeaderedContentControl.HeaderProperty, new Binding("AllNotifications"));
            allTab.Bind(ContentControl.ContentProperty, new Binding("AllNotifications"));

            var unreadTab = new TabItem();
            tabControl.Items.Add(unreadTab);
            unreadTab.Classes.Add("DisplayCount");
            unreadTab.Bind(HeaderedContentControl.HeaderProperty, new Binding("UnreadNotifications"));
            unreadTab.Bind(ContentControl.ContentProperty, new Binding("UnreadNotifications"));

            var snoozedTab = new TabItem();
            tabControl.Items.Add(snoozedTab);
            snoozedTab.Classes.Add("DisplayCount");
            snoozedTab.Bind(HeaderedContentControl.HeaderProperty, new Binding("SnoozedNotifications"));
            snoozedTab.Bind(ContentControl.ContentProperty, new Binding("SnoozedNotifications"));

            // The separator is added as a tab item between the snoozed and archive tabs. It is
            // disabled so it cannot be interacted with as a tab.
            tabControl.Items.Add(new Separator { IsEnabled = false });

            var archiveTab = new TabItem { Name = "ArchiveTab" };
            tabControl.Items.Add(archiveTab);
            nameScope.Register("ArchiveTab", archiveTab);
            // The archive tab's header is an icon instead of a section object.
            SetValueOrBind(archiveTab, HeaderedContentControl.HeaderProperty, new ErisIconExtension(IconKeys.Archive).ProvideValue(serviceProvider));
            archiveTab.Padding = new Thickness(3d, 3d, 3d, 3d);
            // A local null value outranks the style setter's header template, so the icon is shown
            // directly. The tab still receives the Empty class and content-template switching from
            // the style.
            archiveTab.HeaderTemplate = null;
            archiveTab.Bind(ContentControl.ContentProperty, new Binding("DeletedNotifications"));

            var footerSeparator = new Separator();
            rootGrid.Children.Add(footerSeparator);
            Grid.SetRow(footerSeparator, 2);

            // Footer
            var footer = new Border();
            rootGrid.Children.Add(footer);
            Grid.SetRow(footer, 3);
            footer.Padding = new Thickness(12d, 12d, 12d, 12d);
            footer.Bind(Border.BackgroundProperty, new DynamicResourceExtension(BrushKeys.SurfaceBackground));

            // Pseudo-classes are matched through Class(":pressed") and Class(":pointerover"). The
            // secondary foreground applies only to footer buttons that are neither pressed nor
            // hovered, leaving the theme's hover and press colours in effect.
            var idleButtonStyle = new Style(x => x.Is<Avalonia.Controls.Button>().Not(y => y.Class(":pressed")).Not(y => y.Class(":pointerover")));
            idleButtonStyle.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension(BrushKeys.ForegroundSecondary)));
            footer.Styles.Add(idleButtonStyle);

            // The settings button sits in column 0 by default. The star column pushes the mark-all
            // button in column 2 to the right edge.
            var footerGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto")
            };
            footer.Child = footerGrid;

            var settingsButton = new ErisButton();
            footerGrid.Children.Add(settingsButton);
            SetValueOrBind(settingsButton, ContentControl.ContentProperty, new LocalisedStringExtension(LocalisedStringKey.Settings).ProvideValue(serviceProvider));
            SetValueOrBind(settingsButton, ErisButton.IconProperty, new ErisIconExtension(IconKeys.Settings).ProvideValue(serviceProvider));
            settingsButton.Size = ButtonSize.Small;
            settingsButton.Role = ButtonRole.Tertiary;
            settingsButton.Click += window.Settings_Click;

            var markAllAsReadButton = new ErisButton { Name = "MarkAllAsReadButton" };
            footerGrid.Children.Add(markAllAsReadButton);
            Grid.SetColumn(markAllAsReadButton, 2);
            nameScope.Register("MarkAllAsReadButton", markAllAsReadButton);
            SetValueOrBind(markAllAsReadButton, ErisButton.IconProperty, new ErisIconExtension(IconKeys.MarkAllAsRead).ProvideValue(serviceProvider));
            SetValueOrBind(markAllAsReadButton, ContentControl.ContentProperty, new LocalisedStringExtension(LocalisedStringKey.MarkAllAsRead).ProvideValue(serviceProvider));
            markAllAsReadButton.Size = ButtonSize.Small;
            markAllAsReadButton.Role = ButtonRole.Tertiary;
            markAllAsReadButton.Click += window.MarkAllAsRead;

            window.EndInit();

            // The scope is attached after EndInit and then completed, after which no further names
            // can be registered. Lookups by name through the window resolve to the two controls
            // registered above.
            NameScope.SetNameScope(window, nameScope);
            nameScope.Complete();
        }

        private static void SetValueOrBind(AvaloniaObject target, AvaloniaProperty property, object value)
        {
            // Bindings are attached as live bindings on the property. Any other object is stored
            // as a local value.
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
