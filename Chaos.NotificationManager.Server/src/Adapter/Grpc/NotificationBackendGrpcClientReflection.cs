/*
 * Rebuilds, at run time, the protobuf schema behind the notification messages and exposes it as
 * one shared FileDescriptor. A static constructor decodes an embedded serialized descriptor, links
 * it to the well-known Struct schema it imports, and binds each declared message to a C# class,
 * parser, property names and oneof names. Callers need no setup call: the first read of Descriptor
 * triggers construction, and every later read returns the same object. Every message class named
 * in the type table must expose a static Parser, because each entry reads it while the descriptor
 * is being built.
 */
using System;
using global::System.Threading;
using global::Google.Protobuf;
using global::Google.Protobuf.Collections;
using global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Chaos.NotificationManager.Adapter.Grpc {
  /// <summary>Holder for reflection information generated from Adapter/Grpc/NotificationBackendGrpcClient.proto</summary>
  internal static class NotificationBackendGrpcClientReflection {

    #region Descriptor
    /// <summary>File descriptor for Adapter/Grpc/NotificationBackendGrpcClient.proto</summary>
    public static FileDescriptor Descriptor {
      // Returns the descriptor built by the static constructor, which C# runs to completion before
      // this first read returns, so callers never see it unset. If that construction threw, this
      // read and every later one raise TypeInitializationException wrapping the original error
      // instead of returning a value. The same instance comes back on every call, so the message
      // types, fields and oneofs of the notification schema, all reached through this one object,
      // can be compared by reference.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor and never reassigned, so it holds a single descriptor
    /// for the life of the process. Other code reads it only through Descriptor, which guarantees
    /// the constructor has already run.
    /// </summary>
    private static FileDescriptor descriptor;

    /// <summary>
    /// Runs once per process, before any member of this class is first used. The runtime blocks
    /// other threads during that run, so concurrent first readers all receive the same descriptor.
    /// Decoding and building share this one step with no retry: if the Base64 text is malformed or
    /// the bytes disagree with the type table, the exception is cached and the class stays unusable
    /// until the process restarts.
    /// </summary>
    static NotificationBackendGrpcClientReflection() {
      // The Base64 text is split into short literals and joined with string.Concat before
      // decoding, so the result is exactly their concatenation and any change to a piece or to
      // their order alters the bytes. Every 4 Base64 characters give 3 bytes, so a 60-character
      // piece stands for 45 bytes. The decoded bytes are a serialized file descriptor, the binary
      // form of the schema, and must stay in step with the type table below, since each message
      // they declare is paired by position with one entry there. Adding, removing or reordering
      // messages therefore means changing both together.
      byte[] descriptorData =
          global::System.Convert.FromBase64String(string.Concat(
            "CjBBZGFwdGVyL0dycGMvTm90aWZpY2F0aW9uQmFja2VuZEdycGNDbGllbnQu",
            "cHJvdG8SDW5vdGlmaWNhdGlvbnMaHGdvb2dsZS9wcm90b2J1Zi9zdHJ1Y3Qu",
            "cHJvdG8ixwIKC1BvbGxSZXF1ZXN0EhAKA3VpZBgCIAEoCUgAiAEBEg4KBmN1",
            "cnNvchgDIAEoCRISCgVsaW1pdBgEIAEoEUgBiAEBEhEKCWRldmljZV9pZBgF",
            "IAEoCRIPCgdwcm9kdWN0GAYgASgJEhcKD3Byb2R1Y3RfdmVyc2lvbhgHIAEo",
            "CRIbCg5saWNlbnNpbmdfbW9kZRgIIAEoCUgCiAEBEgoKAm9zGAkgASgJEhIK",
            "Cm9zX3ZlcnNpb24YCiABKAkSEQoJaG9zdF9uYW1lGAsgASgJEhQKDGhvc3Rf",
            "dmVyc2lvbhgMIAEoCRItCghoYXJkd2FyZRgNIAEoCzIWLmdvb2dsZS5wcm90",
            "b2J1Zi5WYWx1ZUgDiAEBQgYKBF91aWRCCAoGX2xpbWl0QhEKD19saWNlbnNp",
            "bmdfbW9kZUILCglfaGFyZHdhcmUifgoMUG9sbFJlc3BvbnNlEgsKA3VpZBgB",
            "IAEoCRITCgtuZXh0X2N1cnNvchgCIAEoCRIaChJwb2xsX2FmdGVyX3NlY29u",
            "ZHMYAyABKBESMAoGZXZlbnRzGAQgAygLMiAubm90aWZpY2F0aW9ucy5Ob3Rp",
            "ZmljYXRpb25FdmVudCKCAQoRTm90aWZpY2F0aW9uRXZlbnQSMwoMbm90aWZp",
            "Y2F0aW9uGAIgASgLMhsubm90aWZpY2F0aW9ucy5Ob3RpZmljYXRpb25IABIt",
            "Cgl0b21ic3RvbmUYAyABKAsyGC5ub3RpZmljYXRpb25zLlRvbWJzdG9uZUgA",
            "QgkKB3BheWxvYWQiuwMKDE5vdGlmaWNhdGlvbhIKCgJpZBgBIAEoCRINCgV0",
            "b3BpYxgCIAEoCRIQCghzZXZlcml0eRgDIAEoCRIRCgRpY29uGAQgASgJSACI",
            "AQESDQoFdGl0bGUYBSABKAkSDAoEYm9keRgGIAEoCRISCgpjcmVhdGVkX2F0",
            "GAcgASgJEhIKCmV4cGlyZXNfYXQYCCABKAkSHAoPcmVwb3J0aW5nX3Rva2Vu",
            "GAkgASgJSAGIAQESJgoHYWN0aW9ucxgKIAMoCzIVLm5vdGlmaWNhdGlvbnMu",
            "QWN0aW9uEjEKDHByZXNlbnRhdGlvbhgLIAEoCzIbLm5vdGlmaWNhdGlvbnMu",
            "UHJlc2VudGF0aW9uEj0KCWxvY2FsaXplZBgMIAMoCzIqLm5vdGlmaWNhdGlv",
            "bnMuTm90aWZpY2F0aW9uLkxvY2FsaXplZEVudHJ5GlEKDkxvY2FsaXplZEVu",
            "dHJ5EgsKA2tleRgBIAEoCRIuCgV2YWx1ZRgCIAEoCzIfLm5vdGlmaWNhdGlv",
            "bnMuTG9jYWxpemVkQ29udGVudDoCOAFCBwoFX2ljb25CEgoQX3JlcG9ydGlu",
            "Z190b2tlbiKBAQoGQWN0aW9uEgoKAmlkGAEgASgJEg0KBWxhYmVsGAIgASgJ",
            "EgwKBGtpbmQYAyABKAkSDAoEdHlwZRgEIAEoCRIQCgN1cmwYBSABKAlIAIgB",
            "ARIXCgppc19wcmltYXJ5GAYgASgISAGIAQFCBgoEX3VybEINCgtfaXNfcHJp",
            "bWFyeSKSAQoMUHJlc2VudGF0aW9uEhQKB2Rpc3BsYXkYASABKAlIAIgBARIb",
            "Cg5zbm9vemVfYWxsb3dlZBgCIAEoCEgBiAEBEhwKD2Rpc21pc3NfYWxsb3dl",
            "ZBgDIAEoCEgCiAEBQgoKCF9kaXNwbGF5QhEKD19zbm9vemVfYWxsb3dlZEIS",
            "ChBfZGlzbWlzc19hbGxvd2VkIn0KEExvY2FsaXplZENvbnRlbnQSEgoFdGl0",
            "bGUYASABKAlIAIgBARIRCgRib2R5GAIgASgJSAGIAQESLwoHYWN0aW9ucxgD",
            "IAMoCzIeLm5vdGlmaWNhdGlvbnMuTG9jYWxpemVkQWN0aW9uQggKBl90aXRs",
            "ZUIHCgVfYm9keSIsCg9Mb2NhbGl6ZWRBY3Rpb24SCgoCaWQYASABKAkSDQoF",
            "bGFiZWwYAiABKAkiSgoJVG9tYnN0b25lEgoKAmlkGAEgASgJEhEKCXRhcmdl",
            "dF9pZBgCIAEoCRITCgZyZWFzb24YAyABKAlIAIgBAUIJCgdfcmVhc29uIoED",
            "ChNSZXBvcnRFdmVudHNSZXF1ZXN0EhEKCWRldmljZV9pZBgCIAEoCRIPCgdw",
            "cm9kdWN0GAMgASgJEhcKD3Byb2R1Y3RfdmVyc2lvbhgEIAEoCRIbCg5saWNl",
            "bnNpbmdfbW9kZRgFIAEoCUgAiAEBEg8KAm9zGAYgASgJSAGIAQESFwoKb3Nf",
            "dmVyc2lvbhgHIAEoCUgCiAEBEhYKCWhvc3RfbmFtZRgIIAEoCUgDiAEBEhkK",
            "DGhvc3RfdmVyc2lvbhgJIAEoCUgEiAEBEi0KCGhhcmR3YXJlGAogASgLMhYu",
            "Z29vZ2xlLnByb3RvYnVmLlZhbHVlSAWIAQESLwoGZXZlbnRzGAsgAygLMh8u",
            "bm90aWZpY2F0aW9ucy5JbnRlcmFjdGlvbkV2ZW50QhEKD19saWNlbnNpbmdf",
            "bW9kZUIFCgNfb3NCDQoLX29zX3ZlcnNpb25CDAoKX2hvc3RfbmFtZUIPCg1f",
            "aG9zdF92ZXJzaW9uQgsKCV9oYXJkd2FyZSLSAQoQSW50ZXJhY3Rpb25FdmVu",
            "dBIMCgR0eXBlGAEgASgJEhcKD25vdGlmaWNhdGlvbl9pZBgCIAEoCRIcCg9y",
            "ZXBvcnRpbmdfdG9rZW4YAyABKAlIAIgBARIRCgl0aW1lc3RhbXAYBCABKAkS",
            "FgoJYWN0aW9uX2lkGAUgASgJSAGIAQESGgoNc25vb3plZF91bnRpbBgGIAEo",
            "CUgCiAEBQhIKEF9yZXBvcnRpbmdfdG9rZW5CDAoKX2FjdGlvbl9pZEIQCg5f",
            "c25vb3plZF91bnRpbCIWChRSZXBvcnRFdmVudHNSZXNwb25zZSKYAQoaUHVi",
            "bGlzaE5vdGlmaWNhdGlvblJlcXVlc3QSPAoMbm90aWZpY2F0aW9uGAIgASgL",
            "MiYubm90aWZpY2F0aW9ucy5QdWJsaXNoTm90aWZpY2F0aW9uVHlwZRINCgV1",
            "c2VycxgDIAMoCRIbChNvcGVyYXRpb25hbF9zeXN0ZW1zGAQgAygJEhAKCHBy",
            "b2R1Y3RzGAUgAygJItUEChdQdWJsaXNoTm90aWZpY2F0aW9uVHlwZRIYCgtl",
            "eHRlcm5hbF9pZBgBIAEoCUgAiAEBEhIKBXRvcGljGAIgASgJSAGIAQESFQoI",
            "c2V2ZXJpdHkYAyABKAlIAogBARIRCgRpY29uGAQgASgJSAOIAQESEgoFdGl0",
            "bGUYBSABKAlIBIgBARIRCgRib2R5GAYgASgJSAWIAQESFwoKY3JlYXRlZF9h",
            "dBgHIAEoCUgGiAEBEhcKCmV4cGlyZXNfYXQYCCABKAlIB4gBARIcCg9yZXBv",
            "cnRpbmdfdG9rZW4YCSABKAlICIgBARImCgdhY3Rpb25zGAogAygLMhUubm90",
            "aWZpY2F0aW9ucy5BY3Rpb24SMQoMcHJlc2VudGF0aW9uGAsgASgLMhsubm90",
            "aWZpY2F0aW9ucy5QcmVzZW50YXRpb24SSAoJbG9jYWxpemVkGAwgAygLMjUu",
            "bm90aWZpY2F0aW9ucy5QdWJsaXNoTm90aWZpY2F0aW9uVHlwZS5Mb2NhbGl6",
            "ZWRFbnRyeRpRCg5Mb2NhbGl6ZWRFbnRyeRILCgNrZXkYASABKAkSLgoFdmFs",
            "dWUYAiABKAsyHy5ub3RpZmljYXRpb25zLkxvY2FsaXplZENvbnRlbnQ6AjgB",
            "Qg4KDF9leHRlcm5hbF9pZEIICgZfdG9waWNCCwoJX3NldmVyaXR5QgcKBV9p",
            "Y29uQggKBl90aXRsZUIHCgVfYm9keUINCgtfY3JlYXRlZF9hdEINCgtfZXhw",
            "aXJlc19hdEISChBfcmVwb3J0aW5nX3Rva2VuIh0KG1B1Ymxpc2hOb3RpZmlj",
            "YXRpb25SZXNwb25zZSJjChdQdWJsaXNoVG9tYnN0b25lUmVxdWVzdBIYCgtl",
            "eHRlcm5hbF9pZBgCIAEoCUgAiAEBEhMKBnJlYXNvbhgDIAEoCUgBiAEBQg4K",
            "DF9leHRlcm5hbF9pZEIJCgdfcmVhc29uIhoKGFB1Ymxpc2hUb21ic3RvbmVS",
            "ZXNwb25zZTL8AgoNTm90aWZpY2F0aW9ucxI/CgRQb2xsEhoubm90aWZpY2F0",
            "aW9ucy5Qb2xsUmVxdWVzdBobLm5vdGlmaWNhdGlvbnMuUG9sbFJlc3BvbnNl",
            "ElcKDFJlcG9ydEV2ZW50cxIiLm5vdGlmaWNhdGlvbnMuUmVwb3J0RXZlbnRz",
            "UmVxdWVzdBojLm5vdGlmaWNhdGlvbnMuUmVwb3J0RXZlbnRzUmVzcG9uc2US",
            "bAoTUHVibGlzaE5vdGlmaWNhdGlvbhIpLm5vdGlmaWNhdGlvbnMuUHVibGlz",
            "aE5vdGlmaWNhdGlvblJlcXVlc3QaKi5ub3RpZmljYXRpb25zLlB1Ymxpc2hO",
            "b3RpZmljYXRpb25SZXNwb25zZRJjChBQdWJsaXNoVG9tYnN0b25lEiYubm90",
            "aWZpY2F0aW9ucy5QdWJsaXNoVG9tYnN0b25lUmVxdWVzdBonLm5vdGlmaWNh",
            "dGlvbnMuUHVibGlzaFRvbWJzdG9uZVJlc3BvbnNlQjtaEC9ub3RpZmljYXRp",
            "b25zcGKqAiZDaGFvcy5Ob3RpZmljYXRpb25NYW5hZ2VyLkFkYXB0ZXIuR3Jw",
            "Y2IGcHJvdG8z"));
      // Builds the descriptor from those bytes and resolves its import against
      // StructReflection.Descriptor, so references to the well-known Struct types bind to the
      // shared Google.Protobuf definitions. The outer info has no enums or extensions. Each entry
      // gives a class, its parser, its property names in the descriptor's field order and its
      // oneof names. A oneof named after one property, such as Uid or Limit on PollRequest, tracks
      // that field's presence, while Payload lets a NotificationEvent hold Notification or
      // Tombstone, never both. Null property lists mark the three field-less responses, and
      // [default(GeneratedClrTypeInfo)] leaves one nested type without a class.
      descriptor = FileDescriptor.FromGeneratedCode(descriptorData,
          new FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.StructReflection.Descriptor, },
          new GeneratedClrTypeInfo(null, null, new GeneratedClrTypeInfo[] {
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.PollRequest), global::Chaos.NotificationManager.Adapter.Grpc.PollRequest.Parser, new[]{ "Uid", "Cursor", "Limit", "DeviceId", "Product", "ProductVersion", "LicensingMode", "Os", "OsVersion", "HostName", "HostVersion", "Hardware" }, new[]{ "Uid", "Limit", "LicensingMode", "Hardware" }, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.PollResponse), global::Chaos.NotificationManager.Adapter.Grpc.PollResponse.Parser, new[]{ "Uid", "NextCursor", "PollAfterSeconds", "Events" }, null, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.NotificationEvent), global::Chaos.NotificationManager.Adapter.Grpc.NotificationEvent.Parser, new[]{ "Notification", "Tombstone" }, new[]{ "Payload" }, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.Notification), global::Chaos.NotificationManager.Adapter.Grpc.Notification.Parser, new[]{ "Id", "Topic", "Severity", "Icon", "Title", "Body", "CreatedAt", "ExpiresAt", "ReportingToken", "Actions", "Presentation", "Localized" }, new[]{ "Icon", "ReportingToken" }, null, null, [default(GeneratedClrTypeInfo)]),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.Action), global::Chaos.NotificationManager.Adapter.Grpc.Action.Parser, new[]{ "Id", "Label", "Kind", "Type", "Url", "IsPrimary" }, new[]{ "Url", "IsPrimary" }, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.Presentation), global::Chaos.NotificationManager.Adapter.Grpc.Presentation.Parser, new[]{ "Display", "SnoozeAllowed", "DismissAllowed" }, new[]{ "Display", "SnoozeAllowed", "DismissAllowed" }, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.LocalizedContent), global::Chaos.NotificationManager.Adapter.Grpc.LocalizedContent.Parser, new[]{ "Title", "Body", "Actions" }, new[]{ "Title", "Body" }, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.LocalizedAction), global::Chaos.NotificationManager.Adapter.Grpc.LocalizedAction.Parser, new[]{ "Id", "Label" }, null, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.Tombstone), global::Chaos.NotificationManager.Adapter.Grpc.Tombstone.Parser, new[]{ "Id", "TargetId", "Reason" }, new[]{ "Reason" }, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.ReportEventsRequest), global::Chaos.NotificationManager.Adapter.Grpc.ReportEventsRequest.Parser, new[]{ "DeviceId", "Product", "ProductVersion", "LicensingMode", "Os", "OsVersion", "HostName", "HostVersion", "Hardware", "Events" }, new[]{ "LicensingMode", "Os", "OsVersion", "HostName", "HostVersion", "Hardware" }, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.InteractionEvent), global::Chaos.NotificationManager.Adapter.Grpc.InteractionEvent.Parser, new[]{ "Type", "NotificationId", "ReportingToken", "Timestamp", "ActionId", "SnoozedUntil" }, new[]{ "ReportingToken", "ActionId", "SnoozedUntil" }, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.ReportEventsResponse), global::Chaos.NotificationManager.Adapter.Grpc.ReportEventsResponse.Parser, null, null, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.PublishNotificationRequest), global::Chaos.NotificationManager.Adapter.Grpc.PublishNotificationRequest.Parser, new[]{ "Notification", "Users", "OperationalSystems", "Products" }, null, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.PublishNotificationType), global::Chaos.NotificationManager.Adapter.Grpc.PublishNotificationType.Parser, new[]{ "ExternalId", "Topic", "Severity", "Icon", "Title", "Body", "CreatedAt", "ExpiresAt", "ReportingToken", "Actions", "Presentation", "Localized" }, new[]{ "ExternalId", "Topic", "Severity", "Icon", "Title", "Body", "CreatedAt", "ExpiresAt", "ReportingToken" }, null, null, [default(GeneratedClrTypeInfo)]),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.PublishNotificationResponse), global::Chaos.NotificationManager.Adapter.Grpc.PublishNotificationResponse.Parser, null, null, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.PublishTombstoneRequest), global::Chaos.NotificationManager.Adapter.Grpc.PublishTombstoneRequest.Parser, new[]{ "ExternalId", "Reason" }, new[]{ "ExternalId", "Reason" }, null, null, null),
            new GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Grpc.PublishTombstoneResponse), global::Chaos.NotificationManager.Adapter.Grpc.PublishTombstoneResponse.Parser, null, null, null, null, null)
          }));
    }
    #endregion
  }
}
