/*
 * Builds two of the collaboration panel's views in code: an error view shown when loading fails,
 * and a view for creating or editing an issue. The error view is a padded, transparent border that
 * stacks a bold message above flowing text ending in an inline link, and clicking the link calls
 * Login_OnClick. The issue view's back-navigation command is wired to the panel's cancel handlers.
 */
using System.ComponentModel;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Immutable;

using Eltador.AvaloniaTheme;

using CollaborationStrings = Eltador.Localization.Collaboration;
using HyperlinkButton = Eltador.AvaloniaTheme.HyperlinkButton;

namespace Eltador.Views.Collaboration
{
    public partial class CollaborationPanel : UserControl, INotifyPropertyChanged, IPromptSave
    {
        private Control BuildLoadErrorView()
        {
            var border = new Border
            {
                Background = new ImmutableSolidColorBrush(Colors.Transparent),
                Padding = new Thickness(8),
                Margin = new Thickness(4)
            };

            var stackPanel = new StackPanel();
            // The stack panel is the border's only child, and the border is what gets returned, so
            // it carries the padding and margin.
            border.Child = stackPanel;

            stackPanel.Children.Add(new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                FontWeight = FontWeight.Bold,
                Text = CollaborationStrings.Issue_LoadError_Body
            });

            var flowingText = new FlowingText();
            stackPanel.Children.Add(flowingText);
            // The link is appended after this base text, so it reads as the end of the sentence.
            flowingText.SetValue(FlowingText.BaseTextProperty, CollaborationStrings.Issue_Authentication_Error);

            var loginLink = new HyperlinkButton();
            flowingText.Inlines.Add(loginLink);
            // The link is given no routed command, so its action comes from the Click handler
            // added next.
            loginLink.SetValue(RoutedCommand.CommandProperty, default(RoutedCommand));
            loginLink.AddHandler(Button.ClickEvent, Login_OnClick);
            loginLink.Content = CollaborationStrings.Issue_Authentication_Error_Link;

            return border;
        }

        private Control BuildIssueView()
        {
            var issueView = new CollaborationIssueView();
            // With Once, Tab moves focus into the issue view a single time and then leaves it,
            // rather than cycling through its inner controls.
            KeyboardNavigation.SetTabNavigation(issueView, KeyboardNavigationMode.Once);

            var browseBackBinding = new CommandBinding { Command = NavigationCommands.BrowseBack };
            browseBackBinding.CanExecute += CancelIssueCreateOrEdit_CanExecute;
            browseBackBinding.Executed += CancelIssueCreateOrEdit_Execute;
            // Registered on the issue view itself, so a BrowseBack raised inside it runs the
            // cancel handlers, gated by their CanExecute check.
            RoutedCommand.GetCommandBindings(issueView).Add(browseBackBinding);

            return issueView;
        }
    }
}
