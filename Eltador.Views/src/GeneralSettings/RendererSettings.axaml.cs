/*
 * Renderer settings panel that takes its view model and CAD environment from the application
 * container, and offers a documentation link picked for the host CAD.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Eltador.Cad;
using Eltador.ViewModels.GeneralSettings;

namespace Eltador.Views.GeneralSettings;

public partial class RendererSettings : UserControl
{
	private readonly ICadEnvironment _cadEnvironment;

	/// <summary>
	/// Worked out again on every read from the resolved host CAD.
	/// </summary>
	public string DocsPerformanceAndMemoryConsiderations => Views.ExternalLinks.DocsPerformanceAndMemoryConsiderations(_cadEnvironment.HostCad);

	public RendererSettings()
	{
		AvaloniaContext.Current.Resolve(out _cadEnvironment);
		DataContext = AvaloniaContext.Current.Resolve<RenderingSettingsViewModel>();
		this.InstallHyperlinkButtonUriNavigation();

		InitializeComponent();
	}
}
