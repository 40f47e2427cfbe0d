using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Eltador.Cad.RenderingSync;
using Eltador.ViewModels;
using Eltador.Views.LightManagement;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

public class LightManagementViewsTests
{
    [AvaloniaFact]
    public async Task TheJKeyOpensTheLightManager()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.J });
        await WaitFor(() => window.SidePanel is LightManagementPanel);
        Assert.Equal(GuiMode.LightManagement, views.Container.Resolve<IApplicationState>().GuiMode);
    }
}
