/*
 * Holds the two factories that build an issue's view from its view model, embedded or BIM Track.
 */
using System;
using Eltador.ViewModels.Collaboration;

namespace Eltador.Views.Collaboration
{
	public partial class IssueViewTemplate
	{
		private readonly Func<CollaborationIssueViewModel, CollaborationIssueEmbeddedView> _embeddedViewFactory;
		private readonly Func<CollaborationIssueViewModel, CollaborationIssueBimTrackView> _bimTrackViewFactory;
	}
}
