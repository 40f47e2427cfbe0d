/*
 * Picks the header template for an issue: an issue with Id 0 gets NewIssue, any other issue gets
 * OpenedIssue, and null gets NoIssue.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Eltador.ViewModels.Collaboration;
using System;

namespace Eltador.Views.Collaboration
{
	public partial class IssueHeaderTemplate : IDataTemplate
	{
		public Control? Build(object? data)
		{
			return data switch
			{
				ICollaborationIssue { Id: 0 } => NewIssue?.Build(data),
				ICollaborationIssue => OpenedIssue?.Build(data),
				null => NoIssue?.Build(data),
				_ => throw new ArgumentException("Unsupported data", nameof(data)),
			};
		}

		public bool Match(object? data)
		{
			// Accepts null, so the NoIssue branch in Build is reachable.
			return data is ICollaborationIssue or null;
		}
	}
}
