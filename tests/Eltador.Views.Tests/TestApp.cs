/*
 * Registers TestApp with the headless test runner, built with Skia and with headless drawing off,
 * so Skia renders and lays out the views.
 */
using Avalonia;
using Avalonia.Headless;
using Eltador.Gui;

[assembly: AvaloniaTestApplication(typeof(Eltador.Views.Tests.TestApp))]

namespace Eltador.Views.Tests;

/// <summary>The views' application on the headless platform.</summary>
public class TestApp : GuiApplication
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<TestApp>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}
