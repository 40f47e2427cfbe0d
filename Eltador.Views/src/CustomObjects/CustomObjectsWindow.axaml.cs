/*
 * Lets the user pick a custom object kind (several light types, a sound source or an external
 * document) from a list and hands it to the view model for placement. It also highlights the list
 * entry that matches the object currently selected on the CAD side. The constructor resolves its
 * services from the application container and weakly subscribes to two events, and closing the
 * window disposes both subscriptions. A list click clears the selection, may ask for a file, and
 * then places the object.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.Cad.CustomObjects;
using Eltador.Localization;
using Eltador.License.Services;
using Eltador.ViewModels.CustomObjects;
using Eltador.Views.Licensing;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Eltador.Views.CustomObjects
{
	[LicenseRequired]
	public partial class CustomObjectsWindow : DialogWindow
	{
		private readonly CustomObjectsViewModel _viewModel;
		private readonly WeakSubscriptionLifetime _subscriptionLifetime;
		private readonly IDispatcher _dispatcher;
		private readonly IWindowLicense _windowLicense;

		[Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
		public CustomObjectsWindow()
		{
			// Both weak handlers are tied to this lifetime, so disposing it in OnClosed runs their
			// removal lambdas and detaches them.
			_subscriptionLifetime = new WeakSubscriptionLifetime();

			DataContext = _viewModel = AvaloniaContext.Current.Resolve<CustomObjectsViewModel>();
			AvaloniaContext.Current.Resolve(out _dispatcher);
			AvaloniaContext.Current.Resolve(out _windowLicense);

			_viewModel.ObjectInitialized += WeakEventHandler.Build<EventArgs>(ViewModel_ObjectInitialized, _subscriptionLifetime,
				v => _viewModel.ObjectInitialized -= v);

			var cadCustomObjects = AvaloniaContext.Current.Resolve<ICadCustomObjects>();
			cadCustomObjects.SelectedObjectChanged += WeakEventHandler.Build<SelectedObjectChangedEventArgs>(OnSelectedObjectChanged, _subscriptionLifetime,
				c => cadCustomObjects.SelectedObjectChanged -= c);

			InitializeComponent();
		}

		protected override void OnClosed(EventArgs e)
		{
			_subscriptionLifetime.Dispose();

			base.OnClosed(e);
		}

		private void ViewModel_ObjectInitialized(object sender, EventArgs e)
		{
			// Asks routed commands to re-query whether they can execute, now that the view model
			// reports its object is ready.
			RoutedCommand.InvalidateRequerySuggested(null);
		}

		private void SetActive(Control item, Boolean isActive = true)
		{
			// The "IsActive" style class marks the highlighted entry.
			item.SetClass("IsActive", isActive);
		}

		private void OnSelectedObjectChanged(object sender, SelectedObjectChangedEventArgs e)
		{
			void UpdateIcon()
			{
				// Reset all, only one object at a time can be selected
				ObjectListBox
					.GetRealizedContainers()
					.ForEach(c => SetActive(c, false));

				var cdata = e.CustomObjectData;

				// IesLight and SpotLight share the Spot entry. Data of any other type, or null,
				// leaves every entry cleared.
				if (cdata is SphericalLight)
				{
					SetActive(Sphere);
				}
				else if (cdata is IesLight or SpotLight)
				{
					SetActive(Spot);
				}
				else if (cdata is LinearLight)
				{
					SetActive(Linear);
				}
				else if (cdata is RectangularLight)
				{
					SetActive(Rectangular);
				}
				else if (cdata is DiskLight)
				{
					SetActive(Disk);
				}
				else if (cdata is Sound)
				{
					SetActive(SoundSource);
				}
				else if (cdata is ExternalDocument)
				{
					SetActive(ExternalDoc);
				}
			}

			// The update goes through the dispatcher because it changes UI containers.
			_dispatcher.Invoke(UpdateIcon);
		}

		private async void OnListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var listBox = (ListBox)sender;

			listBox.GetRealizedContainers().ForEach(c => SetActive(c, false));

			// Deselect ItemsControl selection, required for repeated clicks
			var selectedItem = listBox.SelectedItem;
			if (selectedItem is ListBoxItem selectedListBoxItem)
			{
				// Clearing the selection lets the same entry fire again on the next click. The
				// nested SelectionChanged this causes sees no selected item and only clears
				// highlights.
				listBox.SelectedItem = null;

				if (selectedListBoxItem.Equals(ExternalDoc))
				{
					// A null result, as when the picker is cancelled, leaves nothing highlighted
					// or placed.
					var externalDoc = await ExternalDocumentControl.OpenExternalDocumentAsync();
					if (externalDoc != null)
					{
						SetActive(selectedListBoxItem);
						PlaceObject(externalDoc);
					}
				}
				else if (selectedListBoxItem.Equals(SoundSource))
				{
					var soundPath = await SoundControl.OpenSoundFileAsync();
					if (soundPath != null)
					{
						SetActive(selectedListBoxItem);
						// The with-expression copies the default sound record, replacing only the
						// file path.
						PlaceObject(CustomObjectDefaults.Sound with
						{
							SoundFilepath = soundPath
						});
					}
				}
				else // Default: Any light source
				{
					SetActive(selectedListBoxItem);
					// Light entries carry their preset object in Tag.
					PlaceObject((CustomObject)selectedListBoxItem.Tag);
				}
			}
		}

		private void PlaceObject(CustomObject customObject)
		{
			try
			{
				_viewModel.PlaceObject(customObject);
			}
			catch (InactiveLicenseException)
			{
				// Placing without an active license opens the license dialog, owned by this
				// window.
				_windowLicense.ShowLicenseAcquiringWindow(this, SketchUp.Objects_Title, null);
			}
		}
	}
}
