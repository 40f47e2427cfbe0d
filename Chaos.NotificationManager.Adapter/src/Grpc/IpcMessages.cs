/*
 * Marks the local API's messages as IPC message contents, so IpcClient can send and receive them.
 */
using Chaos.Grpc.Messaging;

namespace Chaos.NotificationManager.Adapter.Grpc;

internal sealed partial class ProductStartedEvent : IIpcMessage<ProductStartedEvent>;

internal sealed partial class ProductStoppedEvent : IIpcMessage<ProductStoppedEvent>;

internal sealed partial class MainWindowOpenedRequest : IIpcMessage<MainWindowOpenedRequest>;

internal sealed partial class MainWindowClosedEvent : IIpcMessage<MainWindowClosedEvent>;

internal sealed partial class MainWindowRequestedEvent : IIpcMessage<MainWindowRequestedEvent>;

internal sealed partial class NotificationsChangedEvent : IIpcMessage<NotificationsChangedEvent>;

internal sealed partial class ToastReceivedEvent : IIpcMessage<ToastReceivedEvent>;

internal sealed partial class ToastClosedEvent : IIpcMessage<ToastClosedEvent>;

internal sealed partial class ToastWindowRequestedRequest : IIpcMessage<ToastWindowRequestedRequest>;

internal sealed partial class ToastWindowRequestedResponse : IIpcMessage<ToastWindowRequestedResponse>;
