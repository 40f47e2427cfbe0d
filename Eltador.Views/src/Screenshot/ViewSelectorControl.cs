using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Autofac;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Screenshot;
using EltadorIcon = Eltador.AvaloniaTheme.EltadorIcon;

namespace Eltador.Views.Screenshot
{
	public partial class ViewSelectorControl : UserControl
	{
		public event EventHandler<EventArgs> ViewSelectionChanged;

		private static readonly ConditionalWeakTable<TreeViewItem, string> _baseAutomationIds = new();

		[Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
		public ViewSelectorControl()
		{
#pragma warning disable CS0618 // Type or member is obsolete
			AvaloniaContext.Current.Resolve(out _perspectiveViewsProvider);
			this.DataContext = ViewModel = AvaloniaContext.Current.Resolve<ViewSelectorViewModel>();
#pragma warning restore CS0618 // Type or member is obsolete
			InitializeComponent();
		}

		private void SelectionAction(Action action)
		{
			Interlocked.Increment(ref _updateLevel);
			try
			{
				EltadorApp.RunDispatcherUntilTaskCompletes(ViewModel.ViewUpdateTask);

				action();
			}
			finally
			{
				if (Interlocked.Decrement(ref _updateLevel) == 0)
				{
					OnViewSelectionChanged();
				}
			}
		}

		private void OnViewSelectionChanged()
		{
			foreach (var vm in ViewModel.ViewsByDocument)
			{
				vm.OnChanged();
			}

			ViewSelectionChanged?.Invoke(this, null);
			_perspectiveViewsProvider.UpdateViewsProjectionState(ViewModel.Views);
			ViewModel.OnChanged();
			RoutedCommand.InvalidateRequerySuggested();
		}

		private void OnSelectAllChecked(object sender, RoutedEventArgs e)
		{
			SelectionAction(() => ViewModel.AllSelected = ((CheckBox)sender).IsChecked);
		}

		private void OnDocumentChecked(object sender, RoutedEventArgs e)
		{
			if (sender is not CheckBox { DataContext: DocumentViewsViewModel vm } box)
			{
				return;
			}

			if (box.IsChecked is { } isChecked)
			{
				SelectionAction(() => vm.IsSelected = isChecked);
			}
		}

		private void OnViewChecked(object sender, RoutedEventArgs e)
		{
			SelectionAction(
				() => ((ViewItemRenderingViewModel)((CheckBox)sender).DataContext).IsSelected
					= ((CheckBox)sender).IsChecked.GetValueOrDefault());
		}

		private void ExpanderIcon_ContextRequested(object sender, ContextRequestedEventArgs e)
		{
			e.Handled = true;
		}

		private void ExpanderIcon_Click(object sender, RoutedEventArgs e)
		{
			var btn = (Button)sender;
			btn.ContextMenu.PlacementTarget = btn;
			btn.ContextMenu.Open(btn);

			e.Handled = true;
		}

		private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			SelectionAction(() => ViewModel.AllSelected = true);
		}

		private void SelectFavorites_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			SelectionAction(() => ViewModel.Views.ForEach(v => v.IsSelected = v.IsFavorite));
		}

		private void SelectFavorites_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ViewModel.Views.Any(s => s.IsFavorite);
		}

		private void ViewItem_Loaded(object sender, RoutedEventArgs e)
		{
			if (((Interactive)sender).Parent is TreeViewItem { DataContext: ViewItemRenderingViewModel vm } parent)
			{
				ClickTracking.AddGenerateIdHandler_Once(parent, TreeViewItem_OnGenerateId);

				if (EnvironmentVariables.QaMode)
				{
					var automationId = _baseAutomationIds.GetValue(parent,
						p => p.GetValue(AutomationProperties.AutomationIdProperty));
					parent.SetValue(AutomationProperties.AutomationIdProperty,
						$"{automationId}.{vm.Document.Name}-{vm.Name}");
				}
			}
		}

		private void TreeViewItem_OnGenerateId(object sender, GenerateIdEventArgs e)
		{
			if (sender is not TreeViewItem { DataContext: ViewItemRenderingViewModel vm })
			{
				return;
			}

			e.Id = ClickTracking.IdentifierValidator.Replace($"{vm.Document.Name}-{vm.Name}", string.Empty);
		}

		[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
		[ExcludeFromCodeCoverage]
		public void InitializeComponent(bool loadXaml = true)
		{
			if (loadXaml)
			{
				AvaloniaXamlLoader.Load(this);
			}
			var NameScopeLocal = this.FindNameScope();
			DocumentViewsTree = NameScopeLocal?.Find<Avalonia.Controls.TreeView>("DocumentViewsTree");
			LeftColumnBorderTop = NameScopeLocal?.Find<Border>("LeftColumnBorderTop");
			Disclosure = NameScopeLocal?.Find<Disclosure>("Disclosure");
		}
	}
}
