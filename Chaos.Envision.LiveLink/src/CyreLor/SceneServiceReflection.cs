// Written for this build in the form of the protocol buffer compiler's C# output:
// the scene service's file descriptor (scene_service.proto), its package taken from the scene model's descriptor at run time.
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CyreLor {

  /// <summary>Holder for reflection information generated from scene_service.proto</summary>
  public static partial class SceneServiceReflection {

    #region Descriptor
    /// <summary>File descriptor for scene_service.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The first read of this property runs the static constructor, so callers always get the
      // fully built descriptor and never a null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, in the static constructor, and never changed after that.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The service's file shares its package with scene_model.proto, which is taken from that
    /// file's descriptor here rather than written down.
    /// </summary>
    private static byte[] WithModelPackage(byte[] descriptorData) {
      // The descriptor bytes are parsed into a mutable FileDescriptorProto so that its package and
      // type references can be rewritten before the descriptor is built.
      var file = pbr::FileDescriptorProto.Parser.ParseFrom(descriptorData);
      // Reading the model's descriptor here makes the model file ready before this file is built
      // from it. The package found there becomes the package of this file.
      string package = global::CyreLor.SceneModelReflection.Descriptor.Package;
      string placeholder = "." + file.Package + ".";
      // Fully qualified names under the old package are moved to the model's package, and anything
      // else passes through unchanged. For example, if the bytes say package "a.b" and the model's
      // package is "x.y", then ".a.b.Foo" becomes ".x.y.Foo". Meanwhile ".google.protobuf.Empty"
      // keeps its name.
      string Fix(string typeName) => typeName.StartsWith(placeholder) ? "." + package + "." + typeName.Substring(placeholder.Length) : typeName;
      // After this, the messages and the service in this file resolve as members of the model's
      // package. That is why every reference to them below must be rewritten to match.
      file.Package = package;
      // Only the fields of top-level messages are visited here; nested message types are not
      // walked.
      foreach (var message in file.MessageType) {
        foreach (var field in message.Field) {
          // Only message and enum fields carry a type name, so scalar fields such as strings are
          // skipped. A field that points at an enum nested in one of these messages is rewritten
          // too, because its name starts with the placeholder.
          if (field.HasTypeName) field.TypeName = Fix(field.TypeName);
        }
      }
      // The parsed file must declare at least one service. Only the methods of the first service
      // are rewritten.
      foreach (var method in file.Service[0].Method) {
        // Request and response types can come from this file, the model file or the well-known
        // types. Fix changes only the ones under the old package.
        method.InputType = Fix(method.InputType);
        method.OutputType = Fix(method.OutputType);
      }
      // The rewritten proto is serialized again, because FileDescriptor.FromGeneratedCode takes
      // raw bytes rather than a FileDescriptorProto.
      return pb::MessageExtensions.ToByteArray(file);
    }

    /// <summary>
    /// Builds the descriptor once per application domain, the first time any static member of this
    /// class is used.
    /// </summary>
    static SceneServiceReflection() {
      // The Base64 text is a serialized FileDescriptorProto, split into chunks and joined before
      // decoding.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChNzY2VuZV9zZXJ2aWNlLnByb3RvEhJjeXJlbG9yLnNjZW5lbW9kZWwaEXNj",
            "ZW5lX21vZGVsLnByb3RvGhtnb29nbGUvcHJvdG9idWYvZW1wdHkucHJvdG8i",
            "hgEKEUNvbm5lY3Rpb25SZXF1ZXN0EhAKCGNhZF9uYW1lGAEgASgJEhMKC2Nh",
            "ZF92ZXJzaW9uGAIgASgJEhcKD2VsdGFkb3JfdmVyc2lvbhgDIAEoCRIVCg1k",
            "b2N1bWVudF9uYW1lGAQgASgJEhoKEmRvY3VtZW50X2ZpbGVfcGF0aBgFIAEo",
            "CSIrChJSZW1vdmVNb2RlbFJlcXVlc3QSFQoNcGVyc2lzdGVudF9pZBgBIAEo",
            "CSIuChVSZW1vdmVNYXRlcmlhbFJlcXVlc3QSFQoNcGVyc2lzdGVudF9pZBgB",
            "IAEoCSIuChVSZW1vdmVJbnN0YW5jZVJlcXVlc3QSFQoNcGVyc2lzdGVudF9p",
            "ZBgBIAEoCSIrChJSZW1vdmVMaWdodFJlcXVlc3QSFQoNcGVyc2lzdGVudF9p",
            "ZBgBIAEoCSIqChFSZW1vdmVWaWV3UmVxdWVzdBIVCg1wZXJzaXN0ZW50X2lk",
            "GAEgASgJIkoKFUNoYW5nZURvY3VtZW50UmVxdWVzdBIVCg1kb2N1bWVudF9u",
            "YW1lGAEgASgJEhoKEmRvY3VtZW50X2ZpbGVfcGF0aBgCIAEoCSIfCh1Jbml0",
            "aWFsVXBkYXRlQ29tcGxldGVkUmVxdWVzdCIVChNGaW5pc2hVcGRhdGVSZXF1",
            "ZXN0IoACCgtTZXJ2ZXJFdmVudBI3CgR0eXBlGAEgASgOMikuY3lyZWxvci5z",
            "Y2VuZW1vZGVsLlNlcnZlckV2ZW50LkV2ZW50VHlwZSK3AQoJRXZlbnRUeXBl",
            "EhYKEkVWRU5UX1RZUEVfVU5LTk9XThAAEh4KGkVWRU5UX1RZUEVfU0VSVkVS",
            "X1NUT1BQSU5HEAESIgoeRVZFTlRfVFlQRV9DT05ORUNUSU9OX0FDQ0VQVEVE",
            "EAISIgoeRVZFTlRfVFlQRV9DT05ORUNUSU9OX1JFSkVDVEVEEAMSKgomRVZF",
            "TlRfVFlQRV9DT05ORUNUSU9OX1JFSkVDVEVEX0JZX1VTRVIQBDKyCwoMU2Nl",
            "bmVTZXJ2aWNlEl8KE0tlZXBDb25uZWN0aW9uQWxpdmUSJS5jeXJlbG9yLnNj",
            "ZW5lbW9kZWwuQ29ubmVjdGlvblJlcXVlc3QaHy5jeXJlbG9yLnNjZW5lbW9k",
            "ZWwuU2VydmVyRXZlbnQwARI9CghBZGRNb2RlbBIZLmN5cmVsb3Iuc2NlbmVt",
            "b2RlbC5Nb2RlbBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJNCgtSZW1vdmVN",
            "b2RlbBImLmN5cmVsb3Iuc2NlbmVtb2RlbC5SZW1vdmVNb2RlbFJlcXVlc3Qa",
            "Fi5nb29nbGUucHJvdG9idWYuRW1wdHkSQwoLQWRkTWF0ZXJpYWwSHC5jeXJl",
            "bG9yLnNjZW5lbW9kZWwuTWF0ZXJpYWwaFi5nb29nbGUucHJvdG9idWYuRW1w",
            "dHkSUwoOUmVtb3ZlTWF0ZXJpYWwSKS5jeXJlbG9yLnNjZW5lbW9kZWwuUmVt",
            "b3ZlTWF0ZXJpYWxSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EkMK",
            "C0FkZEluc3RhbmNlEhwuY3lyZWxvci5zY2VuZW1vZGVsLkluc3RhbmNlGhYu",
            "Z29vZ2xlLnByb3RvYnVmLkVtcHR5EkYKDlVwZGF0ZUluc3RhbmNlEhwuY3ly",
            "ZWxvci5zY2VuZW1vZGVsLkluc3RhbmNlGhYuZ29vZ2xlLnByb3RvYnVmLkVt",
            "cHR5ElMKDlJlbW92ZUluc3RhbmNlEikuY3lyZWxvci5zY2VuZW1vZGVsLlJl",
            "bW92ZUluc3RhbmNlUmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRI9",
            "CghBZGRMaWdodBIZLmN5cmVsb3Iuc2NlbmVtb2RlbC5MaWdodBoWLmdvb2ds",
            "ZS5wcm90b2J1Zi5FbXB0eRJACgtVcGRhdGVMaWdodBIZLmN5cmVsb3Iuc2Nl",
            "bmVtb2RlbC5MaWdodBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJNCgtSZW1v",
            "dmVMaWdodBImLmN5cmVsb3Iuc2NlbmVtb2RlbC5SZW1vdmVMaWdodFJlcXVl",
            "c3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSOwoHQWRkVmlldxIYLmN5cmVs",
            "b3Iuc2NlbmVtb2RlbC5WaWV3GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5Ej4K",
            "ClVwZGF0ZVZpZXcSGC5jeXJlbG9yLnNjZW5lbW9kZWwuVmlldxoWLmdvb2ds",
            "ZS5wcm90b2J1Zi5FbXB0eRJLCgpSZW1vdmVWaWV3EiUuY3lyZWxvci5zY2Vu",
            "ZW1vZGVsLlJlbW92ZVZpZXdSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVt",
            "cHR5ElMKDkNoYW5nZURvY3VtZW50EikuY3lyZWxvci5zY2VuZW1vZGVsLkNo",
            "YW5nZURvY3VtZW50UmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJE",
            "Cg5VcGRhdGVMaXZlVmlldxIaLmN5cmVsb3Iuc2NlbmVtb2RlbC5DYW1lcmEa",
            "Fi5nb29nbGUucHJvdG9idWYuRW1wdHkSTAoRVXBkYXRlRW52aXJvbm1lbnQS",
            "Hy5jeXJlbG9yLnNjZW5lbW9kZWwuRW52aXJvbm1lbnQaFi5nb29nbGUucHJv",
            "dG9idWYuRW1wdHkSYwoWSW5pdGlhbFVwZGF0ZUNvbXBsZXRlZBIxLmN5cmVs",
            "b3Iuc2NlbmVtb2RlbC5Jbml0aWFsVXBkYXRlQ29tcGxldGVkUmVxdWVzdBoW",
            "Lmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJPCgxGaW5pc2hVcGRhdGUSJy5jeXJl",
            "bG9yLnNjZW5lbW9kZWwuRmluaXNoVXBkYXRlUmVxdWVzdBoWLmdvb2dsZS5w",
            "cm90b2J1Zi5FbXB0eUIKqgIHQ3lyZUxvcmIGcHJvdG8z"));
      // The dependency array supplies the model and Empty descriptors so that the rewritten type
      // names can resolve. The entries in the generated type list must follow the order in which
      // the messages are declared in the descriptor, and each list of property names must follow
      // the order of that message's fields. The two request types without fields pass null for
      // their property names. ServerEvent also registers its nested EventType enum.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(WithModelPackage(descriptorData),
          new pbr::FileDescriptor[] { global::CyreLor.SceneModelReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::CyreLor.ConnectionRequest), global::CyreLor.ConnectionRequest.Parser, new[]{ "CadName", "CadVersion", "EltadorVersion", "DocumentName", "DocumentFilePath" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::CyreLor.RemoveModelRequest), global::CyreLor.RemoveModelRequest.Parser, new[]{ "PersistentId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::CyreLor.RemoveMaterialRequest), global::CyreLor.RemoveMaterialRequest.Parser, new[]{ "PersistentId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::CyreLor.RemoveInstanceRequest), global::CyreLor.RemoveInstanceRequest.Parser, new[]{ "PersistentId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::CyreLor.RemoveLightRequest), global::CyreLor.RemoveLightRequest.Parser, new[]{ "PersistentId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::CyreLor.RemoveViewRequest), global::CyreLor.RemoveViewRequest.Parser, new[]{ "PersistentId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::CyreLor.ChangeDocumentRequest), global::CyreLor.ChangeDocumentRequest.Parser, new[]{ "DocumentName", "DocumentFilePath" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::CyreLor.InitialUpdateCompletedRequest), global::CyreLor.InitialUpdateCompletedRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::CyreLor.FinishUpdateRequest), global::CyreLor.FinishUpdateRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::CyreLor.ServerEvent), global::CyreLor.ServerEvent.Parser, new[]{ "Type" }, null, new[]{ typeof(global::CyreLor.ServerEvent.Types.EventType) }, null, null)
          }));
    }
    #endregion

  }

}

#endregion Designer generated code
