using System.Collections.Generic;
using Avalonia.Controls.Templates;
using Avalonia.Metadata;

namespace Eltador.Views.Collaboration
{
	public partial class UserFriendlyInnerExceptionTemplateSelector : IDataTemplate
	{
		/// <summary>The templates by key (<see cref="AuthenticationKey"/>, <see cref="DefaultKey"/>).</summary>
		[Content]
		public Dictionary<string, IDataTemplate> AvailableTemplates { get; }
	}
}
