using Avalonia.Controls;
using Eltador.ViewModels.SiteContext;

namespace Eltador.Views.SiteContext;

public partial class SiteContextPanel : IWeakSubscriptionLifetime
{
	public SiteContextPanelViewModel ViewModel { get; }

	/// <summary>
	/// Maps a realized container to its view, and carries on a bring-into-view that waited for this
	/// container: a pending parent is expanded, a pending target is scrolled to.
	/// </summary>
	private void TryAddMetadataTreeViewItems(IMetadataView metadataView, TreeViewItem treeViewItem)
	{
		_metadataTreeViewItems[metadataView] = treeViewItem;

		if (_bringIntoViewParents.Remove(metadataView))
			treeViewItem.IsExpanded = true;

		if (_bringIntoViewTargets.Remove(metadataView))
			treeViewItem.BringIntoView();
	}
}
