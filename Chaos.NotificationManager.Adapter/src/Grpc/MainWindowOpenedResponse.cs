/*
 * Wraps a single boolean reply, WindowOpened, as a protocol buffer message that can be parsed,
 * serialized, merged, cloned and compared. Parsing and writing both use the buffer-based paths:
 * MergeFrom(CodedInputStream) and WriteTo hand the stream back to InternalMergeFrom and
 * InternalWriteTo. Fields the reader does not recognise are kept in _unknownFields, which is
 * carried through cloning, merging, equality, hashing, sizing and writing. A false WindowOpened is
 * the proto3 default and is never written, so an empty payload parses as false.
 */
using pb = global::Google.Protobuf;

namespace Chaos.NotificationManager.Adapter.Grpc;

[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
internal sealed class MainWindowOpenedResponse : global::Chaos.Grpc.Messaging.IIpcMessage<global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse>, global::Google.Protobuf.IMessage<global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse>, global::Google.Protobuf.IBufferMessage, global::System.IEquatable<global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse>, global::Google.Protobuf.IDeepCloneable<global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse> {
    /// <summary>
    /// One shared parser for all callers; its factory returns a fresh empty message, which parsing
    /// then fills.
    /// </summary>
    private static readonly pb::MessageParser<global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse> _parser = new pb::MessageParser<global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse>(() => new global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse());
    /// <summary>
    /// Stays null until an unrecognised field is read or merged in, so every member that uses it
    /// checks for null first.
    /// </summary>
    private global::Google.Protobuf.UnknownFieldSet? _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static global::Google.Protobuf.MessageParser<global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static global::Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      // Index 3 matches this type's position in the type list registered in
      // NotificationLocalApiClientReflection, so reordering that list or the messages behind it
      // would make this return another message's descriptor.
      get { return global::Chaos.NotificationManager.Adapter.Grpc.NotificationLocalApiClientReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    global::Google.Protobuf.Reflection.MessageDescriptor global::Google.Protobuf.IMessage.Descriptor {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public MainWindowOpenedResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public MainWindowOpenedResponse(global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse other) : this() {
      windowOpened_ = other.windowOpened_;
      // Unknown fields are cloned rather than shared, so the copy holds its own set.
      _unknownFields = global::Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse Clone() {
      // Goes through the copy constructor, so the clone carries both the flag and the unknown
      // fields.
      return new global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse(this);
    }

    /// <summary>Field number for the "WindowOpened" field.</summary>
    public const int WindowOpenedFieldNumber = 1;
    private bool windowOpened_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool WindowOpened {
      get { return windowOpened_; }
      set {
        windowOpened_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object? other) {
      return Equals(other as global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse? other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Two messages are equal only when the flag and the retained unknown fields both match.
      if (WindowOpened != other.WindowOpened) return false;
      // Static object.Equals treats two null sets as equal, so messages with no unknown fields
      // compare on the flag alone.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Starts at 1 and mixes in the flag only when it is true, so a new default message with no
      // unknown fields always hashes to 1.
      if (WindowOpened != false) hash ^= WindowOpened.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as diagnostic JSON, which is also what the DebuggerDisplay attribute
      // shows.
      return global::Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // A false flag is skipped entirely, matching CalculateSize, which counts no bytes for it.
      if (WindowOpened != false) {
        // Tag 8 is field number 1 shifted left three bits, combined with wire type 0 (varint): (1
        // << 3) | 0 = 8.
        output.WriteRawTag(8);
        output.WriteBool(WindowOpened);
      }
      if (_unknownFields != null) {
        // Unknown fields are written after the known field, so a message that is read and then
        // re-sent keeps them.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (WindowOpened != false) {
        // One byte for tag 8 plus one byte for the bool, so a true flag with no unknown fields
        // serializes to 2 bytes and a false one to 0.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(global::Chaos.NotificationManager.Adapter.Grpc.MainWindowOpenedResponse other) {
      // A null source leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only a true value is copied, so merging in a default message never resets a true flag to
      // false.
      if (other.WindowOpened != false) {
        WindowOpened = other.WindowOpened;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group; reading stops here and control returns to the
        // caller that opened the group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default: {
            // Unrecognised tags, including field 1 sent with another wire type, are kept rather
            // than dropped so they survive a round trip.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          }
          case 8: {
            // A later occurrence of field 1 overwrites an earlier one, so the last value on the
            // wire wins.
            WindowOpened = input.ReadBool();
            break;
          }
        }
      }
    }
  }
