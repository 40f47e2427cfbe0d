/*
 * Builds, once per process, the protobuf file descriptor that describes the local API's messages,
 * and exposes it through Descriptor. The static constructor decodes the embedded base64 descriptor
 * bytes, links them to the descriptors they import, and binds each message to its C# type, parser
 * and property names. Message classes such as MainWindowOpenedResponse find their own descriptor
 * here by position, so the order of the type list must match the message order in the embedded
 * bytes. The first read of Descriptor, directly or through any message's Descriptor, triggers this
 * setup.
 */
using pbr = global::Google.Protobuf.Reflection;

namespace Chaos.NotificationManager.Adapter.Grpc {

  /// <summary>Holder for reflection information generated from Adapter/Grpc/NotificationLocalApiClient.proto</summary>
  internal static class NotificationLocalApiClientReflection {
    #region Descriptor
    /// <summary>File descriptor for Adapter/Grpc/NotificationLocalApiClient.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor, which the runtime runs before the first access to
    /// the class, so Descriptor is never read while unset.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static NotificationLocalApiClientReflection() {
      // The descriptor bytes are stored as string pieces joined before decoding. If decoding or
      // building throws here, the static constructor fails, and every later use of the class
      // raises TypeInitializationException.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ci1BZGFwdGVyL0dycGMvTm90aWZpY2F0aW9uTG9jYWxBcGlDbGllbnQucHJv",
            "dG8SDW5vdGlmaWNhdGlvbnMaHGdvb2dsZS9wcm90b2J1Zi9zdHJ1Y3QucHJv",
            "dG8aG05vdGlmaWNhdGlvbkxvY2FsRHRvcy5wcm90byKqAwoTUHJvZHVjdFN0",
            "YXJ0ZWRFdmVudBIQCghEZXZpY2VJZBgBIAEoCRIvCgtQcm9kdWN0TmFtZRgC",
            "IAEoDjIaLm5vdGlmaWNhdGlvbnMuUHJvZHVjdE5hbWUSFgoOUHJvZHVjdFZl",
            "cnNpb24YAyABKAkSFwoPUHJvZHVjdExhbmd1YWdlGAQgASgJEjgKDUxpY2Vu",
            "c2luZ01vZGUYBSABKA4yHC5ub3RpZmljYXRpb25zLkxpY2Vuc2luZ01vZGVI",
            "AIgBARI3Cg9PcGVyYXRpbmdTeXN0ZW0YBiABKA4yHi5ub3RpZmljYXRpb25z",
            "Lk9wZXJhdGluZ1N5c3RlbRIeChZPcGVyYXRpbmdTeXN0ZW1WZXJzaW9uGAcg",
            "ASgJEikKCEhvc3ROYW1lGAggASgOMhcubm90aWZpY2F0aW9ucy5Ib3N0TmFt",
            "ZRITCgtIb3N0VmVyc2lvbhgJIAEoCRItCghoYXJkd2FyZRgKIAEoCzIWLmdv",
            "b2dsZS5wcm90b2J1Zi5WYWx1ZUgBiAEBQhAKDl9MaWNlbnNpbmdNb2RlQgsK",
            "CV9oYXJkd2FyZSIVChNQcm9kdWN0U3RvcHBlZEV2ZW50Io8BChdNYWluV2lu",
            "ZG93T3BlbmVkUmVxdWVzdBIUCgxXaW5kb3dIYW5kbGUYASABKAMSOQoTUGxh",
            "Y2VtZW50VGFyZ2V0UmVjdBgCIAEoCzIcLm5vdGlmaWNhdGlvbnMuUGxhY2Vt",
            "ZW50UmVjdBIjCgVUaGVtZRgDIAEoDjIULm5vdGlmaWNhdGlvbnMuVGhlbWUi",
            "MAoYTWFpbldpbmRvd09wZW5lZFJlc3BvbnNlEhQKDFdpbmRvd09wZW5lZBgB",
            "IAEoCCIXChVNYWluV2luZG93Q2xvc2VkRXZlbnQiGgoYTWFpbldpbmRvd1Jl",
            "cXVlc3RlZEV2ZW50In8KGU5vdGlmaWNhdGlvbnNDaGFuZ2VkRXZlbnQSEwoL",
            "VW5yZWFkQ291bnQYASABKAUSPQoLTWF4U2V2ZXJpdHkYAiABKA4yIy5ub3Rp",
            "ZmljYXRpb25zLk5vdGlmaWNhdGlvblNldmVyaXR5SACIAQFCDgoMX01heFNl",
            "dmVyaXR5ImYKElRvYXN0UmVjZWl2ZWRFdmVudBIKCgJJZBgBIAEoCRINCgVU",
            "b3BpYxgCIAEoCRI1CghTZXZlcml0eRgDIAEoDjIjLm5vdGlmaWNhdGlvbnMu",
            "Tm90aWZpY2F0aW9uU2V2ZXJpdHkiLgoQVG9hc3RDbG9zZWRFdmVudBIaChJU",
            "YXJnZXRXaW5kb3dIYW5kbGUYASABKAMixgEKG1RvYXN0V2luZG93UmVxdWVz",
            "dGVkUmVxdWVzdBIPCgdUb2FzdElkGAEgASgJEhoKElRhcmdldFdpbmRvd0hh",
            "bmRsZRgCIAEoAxIvCgtBbmNob3JQb2ludBgDIAEoDjIaLm5vdGlmaWNhdGlv",
            "bnMuQW5jaG9yUG9pbnQSJAoGT2Zmc2V0GAQgASgLMhQubm90aWZpY2F0aW9u",
            "cy5Qb2ludBIjCgVUaGVtZRgFIAEoDjIULm5vdGlmaWNhdGlvbnMuVGhlbWUi",
            "MgocVG9hc3RXaW5kb3dSZXF1ZXN0ZWRSZXNwb25zZRISCgpXaW5kb3dPcGVu",
            "GAEgASgIQimqAiZDaGFvcy5Ob3RpZmljYXRpb25NYW5hZ2VyLkFkYXB0ZXIu",
            "R3JwY2IGcHJvdG8z"));
      // Reading StructReflection.Descriptor and NotificationLocalDtosReflection.Descriptor here
      // runs their static setup first. This ensures the Struct well-known types and the shared DTO
      // enums and messages exist before this file's messages refer to them.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.StructReflection.Descriptor, global::Chaos.NotificationManager.Adapter.Dto.NotificationLocalDtosReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.ProductStartedEvent), global::Chaos.NotificationManager.Adapter.Grpc.ProductStartedEvent.Parser, new[]{ "DeviceId", "ProductName", "ProductVersion", "ProductLanguage", "LicensingMode", "OperatingSystem", "OperatingSystemVersion", "HostName", "HostVersion", "Hardware" }, new[]{ "LicensingMode", "Hardware" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.ProductStoppedEvent), global::Chaos.NotificationManager.Adapter.Grpc.ProductStoppedEvent.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedRequest), global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedRequest.Parser, new[]{ "WindowHandle", "PlacementTargetRect", "Theme" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse), global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse.Parser, new[]{ "WindowOpened" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.MainWindowClosedEvent), global::Chaos.NotificationManager.Adapter.Grpc.MainWindowClosedEvent.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.MainWindowRequestedEvent), global::Chaos.NotificationManager.Adapter.Grpc.MainWindowRequestedEvent.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.NotificationsChangedEvent), global::Chaos.NotificationManager.Adapter.Grpc.NotificationsChangedEvent.Parser, new[]{ "UnreadCount", "MaxSeverity" }, new[]{ "MaxSeverity" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.ToastReceivedEvent), global::Chaos.NotificationManager.Adapter.Grpc.ToastReceivedEvent.Parser, new[]{ "Id", "Topic", "Severity" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.ToastClosedEvent), global::Chaos.NotificationManager.Adapter.Grpc.ToastClosedEvent.Parser, new[]{ "TargetWindowHandle" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.ToastWindowRequestedRequest), global::Chaos.NotificationManager.Adapter.Grpc.ToastWindowRequestedRequest.Parser, new[]{ "ToastId", "TargetWindowHandle", "AnchorPoint", "Offset", "Theme" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.ToastWindowRequestedResponse), global::Chaos.NotificationManager.Adapter.Grpc.ToastWindowRequestedResponse.Parser, new[]{ "WindowOpen" }, null, null, null, null)
          }));
    }
    #endregion
  }
}
