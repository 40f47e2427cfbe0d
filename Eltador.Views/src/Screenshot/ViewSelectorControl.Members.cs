using Avalonia.Controls;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Screenshot;

namespace Eltador.Views.Screenshot
{
	public partial class ViewSelectorControl
	{
		private readonly PerspectiveViewsProvider _perspectiveViewsProvider;

		/// <summary>How many selection actions are running; the selection is told once the outermost ends.</summary>
		private int _updateLevel;

		private TreeView? DocumentViewsTree;
		private Border? LeftColumnBorderTop;
		private Disclosure? Disclosure;

		public ViewSelectorViewModel ViewModel { get; }
	}
}
