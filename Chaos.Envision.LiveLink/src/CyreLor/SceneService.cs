using System.CodeDom.Compiler;
using System.Diagnostics;
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace CyreLor
{
	[DebuggerDisplay("{ToString(),nq}")]
	public sealed class ChangeDocumentRequest : pb::IMessage<ChangeDocumentRequest>, pb::IBufferMessage
	{
		private static readonly pb::MessageParser<ChangeDocumentRequest> _parser = new pb::MessageParser<ChangeDocumentRequest>(() => new ChangeDocumentRequest());
		private pb::UnknownFieldSet _unknownFields;

		public const int DocumentNameFieldNumber = 1;
		public const int DocumentFilePathFieldNumber = 2;

		private string documentName_ = "";
		private string documentFilePath_ = "";

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static pb::MessageParser<ChangeDocumentRequest> Parser
		{
			get { return _parser; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static pbr::MessageDescriptor Descriptor
		{
			get { return SceneServiceReflection.Descriptor.MessageTypes[6]; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		pbr::MessageDescriptor pb::IMessage.Descriptor
		{
			get { return Descriptor; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ChangeDocumentRequest()
		{
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ChangeDocumentRequest(ChangeDocumentRequest other) : this()
		{
			documentName_ = other.documentName_;
			documentFilePath_ = other.documentFilePath_;
			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ChangeDocumentRequest Clone()
		{
			return new ChangeDocumentRequest(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public string DocumentName
		{
			get { return documentName_; }
			set { documentName_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public string DocumentFilePath
		{
			get { return documentFilePath_; }
			set { documentFilePath_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override bool Equals(object other)
		{
			return Equals(other as ChangeDocumentRequest);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public bool Equals(ChangeDocumentRequest other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (ReferenceEquals(other, this))
				return true;
			if (DocumentName != other.DocumentName)
				return false;
			if (DocumentFilePath != other.DocumentFilePath)
				return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override int GetHashCode()
		{
			int hash = 1;
			if (DocumentName.Length != 0)
				hash ^= DocumentName.GetHashCode();
			if (DocumentFilePath.Length != 0)
				hash ^= DocumentFilePath.GetHashCode();
			if (_unknownFields != null)
				hash ^= _unknownFields.GetHashCode();
			return hash;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override string ToString()
		{
			return pb::JsonFormatter.ToDiagnosticString(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void WriteTo(pb::CodedOutputStream output)
		{
			output.WriteRawMessage(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
		{
			if (DocumentName.Length != 0)
			{
				output.WriteRawTag(10);
				output.WriteString(DocumentName);
			}
			if (DocumentFilePath.Length != 0)
			{
				output.WriteRawTag(18);
				output.WriteString(DocumentFilePath);
			}
			if (_unknownFields != null)
				_unknownFields.WriteTo(ref output);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public int CalculateSize()
		{
			int size = 0;
			if (DocumentName.Length != 0)
				size += 1 + pb::CodedOutputStream.ComputeStringSize(DocumentName);
			if (DocumentFilePath.Length != 0)
				size += 1 + pb::CodedOutputStream.ComputeStringSize(DocumentFilePath);
			if (_unknownFields != null)
				size += _unknownFields.CalculateSize();
			return size;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void MergeFrom(ChangeDocumentRequest other)
		{
			if (other == null)
				return;
			if (other.DocumentName.Length != 0)
				DocumentName = other.DocumentName;
			if (other.DocumentFilePath.Length != 0)
				DocumentFilePath = other.DocumentFilePath;
			_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void MergeFrom(pb::CodedInputStream input)
		{
			input.ReadRawMessage(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
		{
			uint tag;
			while ((tag = input.ReadTag()) != 0)
			{
				if ((tag & 7) == 4)
					return;
				switch (tag)
				{
					case 10:
						DocumentName = input.ReadString();
						break;
					case 18:
						DocumentFilePath = input.ReadString();
						break;
					default:
						_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
						break;
				}
			}
		}
	}

	[DebuggerDisplay("{ToString(),nq}")]
	public sealed class InitialUpdateCompletedRequest : pb::IMessage<InitialUpdateCompletedRequest>, pb::IBufferMessage
	{
		private static readonly pb::MessageParser<InitialUpdateCompletedRequest> _parser = new pb::MessageParser<InitialUpdateCompletedRequest>(() => new InitialUpdateCompletedRequest());
		private pb::UnknownFieldSet _unknownFields;

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static pb::MessageParser<InitialUpdateCompletedRequest> Parser
		{
			get { return _parser; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static pbr::MessageDescriptor Descriptor
		{
			get { return SceneServiceReflection.Descriptor.MessageTypes[7]; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		pbr::MessageDescriptor pb::IMessage.Descriptor
		{
			get { return Descriptor; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public InitialUpdateCompletedRequest()
		{
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public InitialUpdateCompletedRequest(InitialUpdateCompletedRequest other) : this()
		{
			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public InitialUpdateCompletedRequest Clone()
		{
			return new InitialUpdateCompletedRequest(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override bool Equals(object other)
		{
			return Equals(other as InitialUpdateCompletedRequest);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public bool Equals(InitialUpdateCompletedRequest other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (ReferenceEquals(other, this))
				return true;
			return Equals(_unknownFields, other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override int GetHashCode()
		{
			int hash = 1;
			if (_unknownFields != null)
				hash ^= _unknownFields.GetHashCode();
			return hash;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override string ToString()
		{
			return pb::JsonFormatter.ToDiagnosticString(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void WriteTo(pb::CodedOutputStream output)
		{
			output.WriteRawMessage(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
		{
			if (_unknownFields != null)
				_unknownFields.WriteTo(ref output);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public int CalculateSize()
		{
			int size = 0;
			if (_unknownFields != null)
				size += _unknownFields.CalculateSize();
			return size;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void MergeFrom(InitialUpdateCompletedRequest other)
		{
			if (other == null)
				return;
			_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void MergeFrom(pb::CodedInputStream input)
		{
			input.ReadRawMessage(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
		{
			uint tag;
			while ((tag = input.ReadTag()) != 0)
			{
				if ((tag & 7) == 4)
					return;
				_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
			}
		}
	}

	[DebuggerDisplay("{ToString(),nq}")]
	public sealed class FinishUpdateRequest : pb::IMessage<FinishUpdateRequest>, pb::IBufferMessage
	{
		private static readonly pb::MessageParser<FinishUpdateRequest> _parser = new pb::MessageParser<FinishUpdateRequest>(() => new FinishUpdateRequest());
		private pb::UnknownFieldSet _unknownFields;

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static pb::MessageParser<FinishUpdateRequest> Parser
		{
			get { return _parser; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static pbr::MessageDescriptor Descriptor
		{
			get { return SceneServiceReflection.Descriptor.MessageTypes[8]; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		pbr::MessageDescriptor pb::IMessage.Descriptor
		{
			get { return Descriptor; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public FinishUpdateRequest()
		{
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public FinishUpdateRequest(FinishUpdateRequest other) : this()
		{
			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public FinishUpdateRequest Clone()
		{
			return new FinishUpdateRequest(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override bool Equals(object other)
		{
			return Equals(other as FinishUpdateRequest);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public bool Equals(FinishUpdateRequest other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (ReferenceEquals(other, this))
				return true;
			return Equals(_unknownFields, other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override int GetHashCode()
		{
			int hash = 1;
			if (_unknownFields != null)
				hash ^= _unknownFields.GetHashCode();
			return hash;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override string ToString()
		{
			return pb::JsonFormatter.ToDiagnosticString(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void WriteTo(pb::CodedOutputStream output)
		{
			output.WriteRawMessage(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
		{
			if (_unknownFields != null)
				_unknownFields.WriteTo(ref output);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public int CalculateSize()
		{
			int size = 0;
			if (_unknownFields != null)
				size += _unknownFields.CalculateSize();
			return size;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void MergeFrom(FinishUpdateRequest other)
		{
			if (other == null)
				return;
			_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void MergeFrom(pb::CodedInputStream input)
		{
			input.ReadRawMessage(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
		{
			uint tag;
			while ((tag = input.ReadTag()) != 0)
			{
				if ((tag & 7) == 4)
					return;
				_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
			}
		}
	}

	[DebuggerDisplay("{ToString(),nq}")]
	public sealed class ServerEvent : pb::IMessage<ServerEvent>, pb::IBufferMessage
	{
		private static readonly pb::MessageParser<ServerEvent> _parser = new pb::MessageParser<ServerEvent>(() => new ServerEvent());
		private pb::UnknownFieldSet _unknownFields;

		public const int TypeFieldNumber = 1;

		private ServerEvent.Types.EventType type_ = ServerEvent.Types.EventType.Unknown;

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static pb::MessageParser<ServerEvent> Parser
		{
			get { return _parser; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static pbr::MessageDescriptor Descriptor
		{
			get { return SceneServiceReflection.Descriptor.MessageTypes[9]; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		pbr::MessageDescriptor pb::IMessage.Descriptor
		{
			get { return Descriptor; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ServerEvent()
		{
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ServerEvent(ServerEvent other) : this()
		{
			type_ = other.type_;
			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ServerEvent Clone()
		{
			return new ServerEvent(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ServerEvent.Types.EventType Type
		{
			get { return type_; }
			set { type_ = value; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override bool Equals(object other)
		{
			return Equals(other as ServerEvent);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public bool Equals(ServerEvent other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (ReferenceEquals(other, this))
				return true;
			if (Type != other.Type)
				return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override int GetHashCode()
		{
			int hash = 1;
			if (Type != ServerEvent.Types.EventType.Unknown)
				hash ^= Type.GetHashCode();
			if (_unknownFields != null)
				hash ^= _unknownFields.GetHashCode();
			return hash;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override string ToString()
		{
			return pb::JsonFormatter.ToDiagnosticString(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void WriteTo(pb::CodedOutputStream output)
		{
			output.WriteRawMessage(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
		{
			if (Type != ServerEvent.Types.EventType.Unknown)
			{
				output.WriteRawTag(8);
				output.WriteEnum((int)Type);
			}
			if (_unknownFields != null)
				_unknownFields.WriteTo(ref output);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public int CalculateSize()
		{
			int size = 0;
			if (Type != ServerEvent.Types.EventType.Unknown)
				size += 1 + pb::CodedOutputStream.ComputeEnumSize((int)Type);
			if (_unknownFields != null)
				size += _unknownFields.CalculateSize();
			return size;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void MergeFrom(ServerEvent other)
		{
			if (other == null)
				return;
			if (other.Type != ServerEvent.Types.EventType.Unknown)
				Type = other.Type;
			_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void MergeFrom(pb::CodedInputStream input)
		{
			input.ReadRawMessage(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
		{
			uint tag;
			while ((tag = input.ReadTag()) != 0)
			{
				if ((tag & 7) == 4)
					return;
				switch (tag)
				{
					case 8:
						Type = (ServerEvent.Types.EventType)input.ReadEnum();
						break;
					default:
						_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
						break;
				}
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static class Types
		{
			public enum EventType
			{
				[pbr::OriginalName("EVENT_TYPE_UNKNOWN")] Unknown = 0,
				[pbr::OriginalName("EVENT_TYPE_SERVER_STOPPING")] ServerStopping = 1,
				[pbr::OriginalName("EVENT_TYPE_CONNECTION_ACCEPTED")] ConnectionAccepted = 2,
				[pbr::OriginalName("EVENT_TYPE_CONNECTION_REJECTED")] ConnectionRejected = 3,
				[pbr::OriginalName("EVENT_TYPE_CONNECTION_REJECTED_BY_USER")] ConnectionRejectedByUser = 4,
			}
		}
	}
}
