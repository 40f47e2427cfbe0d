/*
 * Result of a main-window request: whether the service opened the window.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

public class MainWindowOpenedResponse
{
    public required bool WindowOpened { get; init; }
}
