/*
 * Chooses a template for a user-friendly exception by its inner exception, using the keyed
 * templates in AvailableTemplates.
 */
using System.Collections.Generic;
using System.Security.Authentication;
using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace Eltador.Views.Collaboration
{
	public partial class UserFriendlyInnerExceptionTemplateSelector
	{
		public static string AuthenticationKey { get; } = "Authentication";
		public static string DefaultKey { get; } = "Default";

		public UserFriendlyInnerExceptionTemplateSelector()
		{
			AvailableTemplates = new Dictionary<string, IDataTemplate>();
		}

		public Control? Build(object? param)
		{
			// An AuthenticationException as inner exception selects the Authentication template;
			// anything else, including null, falls to Default. A missing key throws from the
			// dictionary.
			if ((param as UserFriendlyException)?.InnerException is AuthenticationException)
			{
				return AvailableTemplates[AuthenticationKey].Build(param);
			}

			return AvailableTemplates[DefaultKey].Build(param);
		}

		public bool Match(object? data)
		{
			return data is UserFriendlyException;
		}
	}
}
