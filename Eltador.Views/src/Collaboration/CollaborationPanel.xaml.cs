/*
 * Declares the panel and a nested comparer that orders issues by whichever sort the panel
 * currently selects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Avalonia.Controls;
using Eltador.ViewModels.Collaboration;

namespace Eltador.Views.Collaboration
{
    public partial class CollaborationPanel : UserControl, INotifyPropertyChanged, IPromptSave
    {
        private class IssueComparer : IComparer<ICollaborationIssue>
        {
            private readonly CollaborationPanel _panel;

            public IssueComparer(CollaborationPanel panel)
            {
                _panel = panel;
            }

            public int Compare(ICollaborationIssue x, ICollaborationIssue y)
            {
                // A null on either side counts as equal rather than sorting first or last.
                if (Equals(x, null) || Equals(y, null))
                {
                    return 0;
                }

                // The sort description is read on every comparison, so a comparer built once
                // follows later sort changes.
                ListSortDescription description = _panel.GetIssuesSortDescription();

                // Any property other than title or state falls back to ordering by id.
                int result = description.PropertyDescriptor.Name switch
                {
                    IssueTitlePropertyName => string.Compare(x.Title, y.Title, StringComparison.InvariantCulture),
                    IssueStatePropertyName => x.State.CompareTo(y.State),
                    _ => x.Id.CompareTo(y.Id)
                };


                // Descending negates the ascending result, so a negative comparison becomes
                // positive.
                result *= description.SortDirection == ListSortDirection.Ascending ? 1 : -1;

                return result;
            }
        }
    }
}
