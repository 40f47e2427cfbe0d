/*
 * Shows an issue inside a collaboration control. The view-model constructor copies the issue and
 * sets the data context before loading the XAML. The parameterless constructor exists only for the
 * designer.
 */
namespace Eltador.Views.Collaboration;

using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Eltador.ViewModels.Collaboration;

public partial class CollaborationIssueEmbeddedView : CollaborationUserControl
{
    [Obsolete("This method is required by the Avalonia designer and must not be called directly.")]
    public CollaborationIssueEmbeddedView()
    {
        Issue = null!;
        this.InitializeComponent();
    }

    [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.")]
    public CollaborationIssueEmbeddedView(CollaborationIssueViewModel viewModel)
    {
        Issue = viewModel.Issue;
        DataContext = viewModel;

        this.InitializeComponent();
        // Waits for Loaded so that TitleText is in the visual tree when it is given focus.
        Loaded += (_, _) => this.SetFocusElement(TitleText);
    }
}
