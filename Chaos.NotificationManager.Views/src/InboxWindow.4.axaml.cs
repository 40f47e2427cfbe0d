using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Chaos.Diagnostics;
using Chaos.NotificationManager.ViewModels;
using Chaos.NotificationManager.Interop;

namespace Chaos.NotificationManager;

public partial class InboxWindow : NotificationWindow
{
}
