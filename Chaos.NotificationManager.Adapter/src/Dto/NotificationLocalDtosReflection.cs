/*
 * Builds, once per process, the protobuf file descriptor for the shared DTO definitions and
 * exposes it through Descriptor. The static constructor decodes embedded base64 bytes and binds
 * them to the C# enum types and to the PlacementRect and Point messages. The local API descriptor
 * lists this one as a dependency, so reading that descriptor runs this setup first. The class is
 * public, so it can be reached from outside its assembly.
 */
using pbr = global::Google.Protobuf.Reflection;

namespace Chaos.NotificationManager.Adapter.Dto {

  /// <summary>Holder for reflection information generated from Adapter/Dto/NotificationLocalDtos.proto</summary>
  public static class NotificationLocalDtosReflection {
    #region Descriptor
    /// <summary>File descriptor for Adapter/Dto/NotificationLocalDtos.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Set only by the static constructor, which the runtime runs before Descriptor is first read.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static NotificationLocalDtosReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CidBZGFwdGVyL0R0by9Ob3RpZmljYXRpb25Mb2NhbER0b3MucHJvdG8SDW5v",
            "dGlmaWNhdGlvbnMiSQoNUGxhY2VtZW50UmVjdBIMCgRMZWZ0GAEgASgBEgsK",
            "A1RvcBgCIAEoARINCgVSaWdodBgDIAEoARIOCgZCb3R0b20YBCABKAEiHQoF",
            "UG9pbnQSCQoBWBgBIAEoARIJCgFZGAIgASgBKhoKC1Byb2R1Y3ROYW1lEgsK",
            "B0Vuc2NhcGUQACo2Cg1MaWNlbnNpbmdNb2RlEhIKDkNsb3VkTGljZW5zaW5n",
            "EAASEQoNTGljZW5zZVNlcnZlchABKjIKD09wZXJhdGluZ1N5c3RlbRILCgdX",
            "aW5kb3dzEAASBwoDTWFjEAESCQoFTGludXgQAiocCgVUaGVtZRIJCgVMaWdo",
            "dBAAEggKBERhcmsQASpGChROb3RpZmljYXRpb25TZXZlcml0eRIRCg1JbmZv",
            "cm1hdGlvbmFsEAASDQoJSW1wb3J0YW50EAESDAoIQ3JpdGljYWwQAipJCgtB",
            "bmNob3JQb2ludBILCgdUb3BMZWZ0EAASDAoIVG9wUmlnaHQQARIOCgpCb3R0",
            "b21MZWZ0EAISDwoLQm90dG9tUmlnaHQQAyqCAQoISG9zdE5hbWUSDAoISW50",
            "ZXJuYWwQABIMCghTa2V0Y2hVcBABEgkKBVJldml0EAISCQoFUmhpbm8QAxIM",
            "CghBcmNoaWNhZBAEEg8KC1ZlY3RvcndvcmtzEAUSDgoKVGhyZWVEc01heBAG",
            "EggKBE1heWEQBxILCgdWYW50YWdlEAhCKKoCJUNoYW9zLk5vdGlmaWNhdGlv",
            "bk1hbmFnZXIuQWRhcHRlci5EdG9iBnByb3RvMw=="));
      // The empty dependency array means these definitions import nothing. The enum type list
      // comes first, and its order must follow the enum order in the embedded bytes, just as the
      // message list must follow the message order.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Chaos.NotificationManager.Adapter.Dto.ProductName), typeof(global::Chaos.NotificationManager.Adapter.Dto.LicensingMode), typeof(global::Chaos.NotificationManager.Adapter.Dto.OperatingSystem), typeof(global::Chaos.NotificationManager.Adapter.Dto.Theme), typeof(global::Chaos.NotificationManager.Adapter.Dto.NotificationSeverity), typeof(global::Chaos.NotificationManager.Adapter.Dto.AnchorPoint), typeof(global::Chaos.NotificationManager.Adapter.Dto.HostName), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Dto.PlacementRect), global::Chaos.NotificationManager.Adapter.Dto.PlacementRect.Parser, new[]{ "Left", "Top", "Right", "Bottom" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Chaos.NotificationManager.Adapter.Dto.Point), global::Chaos.NotificationManager.Adapter.Dto.Point.Parser, new[]{ "X", "Y" }, null, null, null, null)
          }));
    }
    #endregion
  }
}
