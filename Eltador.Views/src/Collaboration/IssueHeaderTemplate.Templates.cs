using Avalonia.Controls.Templates;

namespace Eltador.Views.Collaboration
{
	public partial class IssueHeaderTemplate
	{
		/// <summary>The header of a stored issue.</summary>
		public IDataTemplate? OpenedIssue { get; set; }

		/// <summary>The header of an issue not stored yet.</summary>
		public IDataTemplate? NewIssue { get; set; }

		/// <summary>The header shown while no issue is open.</summary>
		public IDataTemplate? NoIssue { get; set; }
	}
}
