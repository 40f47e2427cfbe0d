/*
 * Builds the detail view for an issue view model, picking a view factory resolved from the
 * application container by the issue's type.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Collaboration.BimTrack;
using System;

namespace Eltador.Views.Collaboration
{

	public partial class IssueViewTemplate : IDataTemplate
	{
		public IssueViewTemplate()
		{
			AvaloniaContext.Current.Resolve(out _embeddedViewFactory);
			AvaloniaContext.Current.Resolve(out _bimTrackViewFactory);
		}

		public Control? Build(object? data)
		{
			CollaborationIssueViewModel? viewModel = data as CollaborationIssueViewModel;

			// A null view model or a null issue both give no view, while an unknown issue type
			// throws.
			return viewModel?.Issue switch
			{
				IBimTrackIssue => _bimTrackViewFactory(viewModel),
				IEmbeddedCollaborationIssue => _embeddedViewFactory(viewModel),
				null => null,
				_ => throw new ArgumentException("Unsupported issue type", nameof(data)),
			};
		}

		public bool Match(object? data)
		{
			ICollaborationIssue? issue = (data as CollaborationIssueViewModel)?.Issue;

			// Matches exactly the cases Build can handle, including a view model whose issue is
			// null or data that is not a view model at all.
			return issue is IBimTrackIssue or IEmbeddedCollaborationIssue || issue is null ;
		}
	}
}
