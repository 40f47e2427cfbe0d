/*
 * Helpers that show the panel's error dialogs for a closed document and for invalid issues found
 * in an imported zip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.Collaboration
{
    public partial class CollaborationPanel
    {
        private async Task ShowDocumentClosedErrorAsync(string documentName)
        {
            // A null document name is shown as the localized untitled name.
            await this.ShowErrorAsync(string.Format(Localization.Collaboration.Issues_SaveError_DocumentClosed_Body,
                                                    documentName ?? Localization.Miscellaneous.Untitled_Name),
                                      Localization.Collaboration.Settings_Title);
        }

        private async Task ShowInvalidImportedIssuesAsync(string zipName, IEnumerable<(Guid, string)> invalidIssues)
        {
            // An empty list shows no dialog at all.
            if (!invalidIssues.Any())
            {
                return;
            }

            // With two invalid issues, the body is the formatted header, a blank line, and then
            // one "title, id" line per issue.
            StringBuilder builder = new StringBuilder(string.Format(Localization.Collaboration.Issue_ImportInvalidTopics_Body, zipName) + "\n\n");

            foreach ((Guid id, string title) in invalidIssues)
            {
                builder.AppendLine($"{title}, {id}");
            }

            await MessageBox.ShowAsync(EltadorWindow.GetWindow(this),
                                       Localization.Collaboration.Issue_ImportError_Title,
                                       builder.ToString(),
                                       footer => footer.WithOkButton());
        }
    }
}
