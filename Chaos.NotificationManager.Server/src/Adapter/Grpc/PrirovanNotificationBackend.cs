/*
 * Builds, serialises and parses the two poll messages in protocol buffer wire format, with
 * PollRequest sent out and PollResponse read back. Each type keeps its values in private backing
 * fields, and the property setters reject null strings. InternalWriteTo, CalculateSize and
 * InternalMergeFrom walk the same fields in the same tag order, so a field added to one of them
 * must also be added to the other two and to Equals, GetHashCode, MergeFrom and the copy
 * constructor. WriteTo and MergeFrom(CodedInputStream) only hand off to the buffer-based
 * IBufferMessage members. Uid, LicensingMode and Limit record whether they were set, while every
 * other scalar is sent only when it is non-empty or non-zero.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace Chaos.NotificationManager.Adapter.Grpc;

/// <summary>
/// Request message. The debugger shows the diagnostic JSON from ToString instead of the type name.
/// </summary>
[DebuggerDisplay("{ToString(),nq}")]
internal sealed class PollRequest : IMessage<PollRequest>, IEquatable<PollRequest>, IDeepCloneable<PollRequest>, IBufferMessage
{
    /// <summary>
    /// One parser is shared by all callers, and its factory gives each parse a fresh empty instance
    /// to fill.
    /// </summary>
    private static readonly MessageParser<PollRequest> _parser = new MessageParser<PollRequest>(() => new PollRequest());
    /// <summary>
    /// These defaults are what the getters return while a presence-tracked field is unset.
    /// </summary>
    private static readonly string UidDefaultValue = "";
    private static readonly int LimitDefaultValue = 0;
    private static readonly string LicensingModeDefaultValue = "";

    /// <summary>
    /// Holds fields whose tags the parse switch does not handle, so they survive a read and write
    /// round trip; it stays null until the first such field arrives.
    /// </summary>
    private UnknownFieldSet _unknownFields;
    /// <summary>
    /// Bit 0 records whether Limit was set, because an int cannot use null to mean absent.
    /// </summary>
    private int _hasBits0;
    /// <summary>
    /// Null means Uid was never set, which keeps an unset Uid apart from an explicit empty string
    /// on the wire.
    /// </summary>
    private string uid_;
    private string cursor_ = "";
    private int limit_;
    private string deviceId_ = "";
    private string product_ = "";
    private string productVersion_ = "";
    /// <summary>
    /// Uses the same null-means-unset rule as uid_.
    /// </summary>
    private string licensingMode_;
    private string os_ = "";
    private string osVersion_ = "";
    private string hostName_ = "";
    private string hostVersion_ = "";
    /// <summary>
    /// Null means the hardware field is absent, and it is then neither written nor counted in the
    /// size.
    /// </summary>
    private Value hardware_;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<PollRequest> Parser => _parser;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => NotificationBackendGrpcClientReflection.Descriptor.MessageTypes[0];

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public PollRequest()
    {
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public PollRequest(PollRequest other) : this()
    {
        // Copying the has-bits carries over whether Limit was set, not just its value.
        _hasBits0 = other._hasBits0;
        uid_ = other.uid_;
        cursor_ = other.cursor_;
        limit_ = other.limit_;
        deviceId_ = other.deviceId_;
        product_ = other.product_;
        productVersion_ = other.productVersion_;
        licensingMode_ = other.licensingMode_;
        os_ = other.os_;
        osVersion_ = other.osVersion_;
        hostName_ = other.hostName_;
        hostVersion_ = other.hostVersion_;
        // The nested message is cloned so the copy cannot change the original's hardware. Strings
        // are immutable and can be shared.
        hardware_ = other.hardware_ != null ? other.hardware_.Clone() : null;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public PollRequest Clone() => new PollRequest(this);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string Uid
    {
        // Reads as an empty string while unset, so only HasUid tells unset apart from empty.
        get => uid_ ?? UidDefaultValue;
        // Null is rejected; ClearUid is the way to return to the unset state.
        set => uid_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasUid => uid_ != null;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearUid()
    {
        uid_ = null;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string Cursor
    {
        get => cursor_;
        set => cursor_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int Limit
    {
        // Returns the stored value only while bit 0 is set, so a cleared Limit reads as 0 even if
        // limit_ still holds an old value.
        get => (_hasBits0 & 1) != 0 ? limit_ : LimitDefaultValue;
        set
        {
            _hasBits0 |= 1;
            limit_ = value;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasLimit => (_hasBits0 & 1) != 0;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearLimit()
    {
        // Only the bit is cleared. The getter hides the stale limit_, and HasLimit, the writer and
        // the size count all treat the field as absent.
        _hasBits0 &= ~1;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string DeviceId
    {
        // Here and for the other plain strings, an empty value counts as not set and is never
        // written to the wire.
        get => deviceId_;
        set => deviceId_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string Product
    {
        get => product_;
        set => product_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ProductVersion
    {
        get => productVersion_;
        set => productVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string LicensingMode
    {
        // Reads as an empty string while unset; HasLicensingMode tells the two states apart.
        get => licensingMode_ ?? LicensingModeDefaultValue;
        set => licensingMode_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasLicensingMode => licensingMode_ != null;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearLicensingMode()
    {
        licensingMode_ = null;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string Os
    {
        get => os_;
        set => os_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string OsVersion
    {
        get => osVersion_;
        set => osVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string HostName
    {
        get => hostName_;
        set => hostName_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string HostVersion
    {
        get => hostVersion_;
        set => hostVersion_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public Value Hardware
    {
        get => hardware_;
        // No null check here, so assigning null removes the hardware field.
        set => hardware_ = value;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object other) => Equals(other as PollRequest);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(PollRequest other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        // The string fields are compared ordinally through their properties.
        if (Uid != other.Uid) return false;
        if (Cursor != other.Cursor) return false;
        if (Limit != other.Limit) return false;
        if (DeviceId != other.DeviceId) return false;
        if (Product != other.Product) return false;
        if (ProductVersion != other.ProductVersion) return false;
        if (LicensingMode != other.LicensingMode) return false;
        if (Os != other.Os) return false;
        if (OsVersion != other.OsVersion) return false;
        if (HostName != other.HostName) return false;
        if (HostVersion != other.HostVersion) return false;
        // object.Equals also handles a null Hardware on either side.
        if (!object.Equals(Hardware, other.Hardware)) return false;
        return object.Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        // Starts at 1 and XORs in each field that is present or non-empty, so a message with every
        // field at its default hashes to 1.
        int hash = 1;
        if (HasUid) hash ^= Uid.GetHashCode();
        if (Cursor.Length != 0) hash ^= Cursor.GetHashCode();
        if (HasLimit) hash ^= Limit.GetHashCode();
        if (DeviceId.Length != 0) hash ^= DeviceId.GetHashCode();
        if (Product.Length != 0) hash ^= Product.GetHashCode();
        if (ProductVersion.Length != 0) hash ^= ProductVersion.GetHashCode();
        if (HasLicensingMode) hash ^= LicensingMode.GetHashCode();
        if (Os.Length != 0) hash ^= Os.GetHashCode();
        if (OsVersion.Length != 0) hash ^= OsVersion.GetHashCode();
        if (HostName.Length != 0) hash ^= HostName.GetHashCode();
        if (HostVersion.Length != 0) hash ^= HostVersion.GetHashCode();
        if (hardware_ != null) hash ^= Hardware.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output)
    {
        // WriteRawMessage routes to InternalWriteTo below through IBufferMessage.
        output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (HasUid)
        {
            // Each tag is field number shifted left by three, ORed with the wire type. 18 is field
            // 2 with wire type 2, which is length-delimited.
            output.WriteRawTag(18);
            output.WriteString(Uid);
        }
        if (Cursor.Length != 0)
        {
            output.WriteRawTag(26);
            output.WriteString(Cursor);
        }
        if (HasLimit)
        {
            // 32 is field 4 with wire type 0, a varint. WriteSInt32 zigzag-encodes, mapping -1 to
            // 1 and 1 to 2, so small negative limits still take one byte.
            output.WriteRawTag(32);
            output.WriteSInt32(Limit);
        }
        if (DeviceId.Length != 0)
        {
            output.WriteRawTag(42);
            output.WriteString(DeviceId);
        }
        if (Product.Length != 0)
        {
            output.WriteRawTag(50);
            output.WriteString(Product);
        }
        if (ProductVersion.Length != 0)
        {
            output.WriteRawTag(58);
            output.WriteString(ProductVersion);
        }
        if (HasLicensingMode)
        {
            output.WriteRawTag(66);
            output.WriteString(LicensingMode);
        }
        if (Os.Length != 0)
        {
            output.WriteRawTag(74);
            output.WriteString(Os);
        }
        if (OsVersion.Length != 0)
        {
            output.WriteRawTag(82);
            output.WriteString(OsVersion);
        }
        if (HostName.Length != 0)
        {
            output.WriteRawTag(90);
            output.WriteString(HostName);
        }
        if (HostVersion.Length != 0)
        {
            output.WriteRawTag(98);
            output.WriteString(HostVersion);
        }
        if (hardware_ != null)
        {
            // 106 is field 13, length-delimited. The nested Value is written as a length prefix
            // followed by its own bytes.
            output.WriteRawTag(106);
            output.WriteMessage(Hardware);
        }
        if (_unknownFields != null)
        {
            // Unknown fields come last and reproduce the bytes the parser did not recognise.
            _unknownFields.WriteTo(ref output);
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        // The leading 1 is the tag byte, since every tag here is below 128 and fits in one varint
        // byte. ComputeStringSize counts the length prefix plus the UTF-8 bytes, so Uid "abc" adds
        // 1 + 1 + 3 = 5.
        if (HasUid) size += 1 + CodedOutputStream.ComputeStringSize(Uid);
        if (Cursor.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Cursor);
        // After zigzag encoding, Limit 50 becomes 100 and takes one byte, for a total of 2. Limit
        // 64 becomes 128 and takes two bytes, for a total of 3.
        if (HasLimit) size += 1 + CodedOutputStream.ComputeSInt32Size(Limit);
        if (DeviceId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(DeviceId);
        if (Product.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Product);
        if (ProductVersion.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ProductVersion);
        if (HasLicensingMode) size += 1 + CodedOutputStream.ComputeStringSize(LicensingMode);
        if (Os.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Os);
        if (OsVersion.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(OsVersion);
        if (HostName.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(HostName);
        if (HostVersion.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(HostVersion);
        if (hardware_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(Hardware);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(PollRequest other)
    {
        // Merging from null leaves this message unchanged.
        if (other == null)
        {
            return;
        }
        // Only fields that are set or non-empty in other overwrite this message; fields that are
        // absent in other leave the current values as they are.
        if (other.HasUid) Uid = other.Uid;
        if (other.Cursor.Length != 0) Cursor = other.Cursor;
        if (other.HasLimit) Limit = other.Limit;
        if (other.DeviceId.Length != 0) DeviceId = other.DeviceId;
        if (other.Product.Length != 0) Product = other.Product;
        if (other.ProductVersion.Length != 0) ProductVersion = other.ProductVersion;
        if (other.HasLicensingMode) LicensingMode = other.LicensingMode;
        if (other.Os.Length != 0) Os = other.Os;
        if (other.OsVersion.Length != 0) OsVersion = other.OsVersion;
        if (other.HostName.Length != 0) HostName = other.HostName;
        if (other.HostVersion.Length != 0) HostVersion = other.HostVersion;
        if (other.hardware_ != null)
        {
            // An existing Hardware is merged into rather than replaced, so its nested fields
            // combine with those from other.
            if (hardware_ == null)
            {
                Hardware = new Value();
            }
            Hardware.MergeFrom(other.Hardware);
        }
        // Unknown fields from both messages are combined rather than replaced.
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        // ReadTag returns 0 at the end of the input, which ends the loop.
        while ((tag = input.ReadTag()) != 0)
        {
            // Wire type 4 marks the end of a group. Returning here lets an enclosing group parse
            // continue.
            if ((tag & 7) == 4)
            {
                return;
            }
            switch (tag)
            {
                case 18:
                    // If a tag repeats, the setter overwrites the earlier value, so the last
                    // occurrence wins.
                    Uid = input.ReadString();
                    break;
                case 26:
                    Cursor = input.ReadString();
                    break;
                case 32:
                    // ReadSInt32 reverses the zigzag encoding used by the writer.
                    Limit = input.ReadSInt32();
                    break;
                case 42:
                    DeviceId = input.ReadString();
                    break;
                case 50:
                    Product = input.ReadString();
                    break;
                case 58:
                    ProductVersion = input.ReadString();
                    break;
                case 66:
                    LicensingMode = input.ReadString();
                    break;
                case 74:
                    Os = input.ReadString();
                    break;
                case 82:
                    OsVersion = input.ReadString();
                    break;
                case 90:
                    HostName = input.ReadString();
                    break;
                case 98:
                    HostVersion = input.ReadString();
                    break;
                case 106:
                    // Repeated occurrences of field 13 merge into the same Value instead of
                    // replacing it.
                    if (hardware_ == null)
                    {
                        Hardware = new Value();
                    }
                    input.ReadMessage(Hardware);
                    break;
                default:
                    // Any other tag lands here, including a known field number sent with a
                    // different wire type. For example, field 4 sent length-delimited arrives as
                    // tag 34 and is kept as unknown rather than read as Limit.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
}

/// <summary>
/// Response message. All of its scalars use implicit presence, so zero and empty are never written,
/// and there are no has-bits.
/// </summary>
[DebuggerDisplay("{ToString(),nq}")]
internal sealed class PollResponse : IMessage<PollResponse>, IEquatable<PollResponse>, IDeepCloneable<PollResponse>, IBufferMessage
{
    private static readonly MessageParser<PollResponse> _parser = new MessageParser<PollResponse>(() => new PollResponse());
    /// <summary>
    /// Tag 34 is field 4, length-delimited. This one codec writes, sizes and reads each
    /// NotificationEvent entry.
    /// </summary>
    private static readonly FieldCodec<NotificationEvent> _repeated_events_codec = FieldCodec.ForMessage(34, NotificationEvent.Parser);

    private UnknownFieldSet _unknownFields;
    private string uid_ = "";
    private string nextCursor_ = "";
    private int pollAfterSeconds_;
    /// <summary>
    /// The list object is replaced only in the copy constructor; callers change the contents
    /// through Events.
    /// </summary>
    private readonly RepeatedField<NotificationEvent> events_ = new RepeatedField<NotificationEvent>();

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<PollResponse> Parser => _parser;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => NotificationBackendGrpcClientReflection.Descriptor.MessageTypes[1];

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public PollResponse()
    {
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public PollResponse(PollResponse other) : this()
    {
        uid_ = other.uid_;
        nextCursor_ = other.nextCursor_;
        pollAfterSeconds_ = other.pollAfterSeconds_;
        // Cloning the list also clones each event, so the copy does not share event messages with
        // the original.
        events_ = other.events_.Clone();
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public PollResponse Clone() => new PollResponse(this);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string Uid
    {
        get => uid_;
        set => uid_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string NextCursor
    {
        get => nextCursor_;
        set => nextCursor_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int PollAfterSeconds
    {
        get => pollAfterSeconds_;
        set => pollAfterSeconds_ = value;
    }

    /// <summary>
    /// There is no setter. Callers add or remove items on the returned list itself.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public RepeatedField<NotificationEvent> Events => events_;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object other) => Equals(other as PollResponse);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(PollResponse other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (Uid != other.Uid) return false;
        if (NextCursor != other.NextCursor) return false;
        if (PollAfterSeconds != other.PollAfterSeconds) return false;
        // The lists are compared element by element, in order.
        if (!events_.Equals(other.events_)) return false;
        return object.Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (Uid.Length != 0) hash ^= Uid.GetHashCode();
        if (NextCursor.Length != 0) hash ^= NextCursor.GetHashCode();
        // A zero PollAfterSeconds counts as absent, matching how the writer and the size count
        // treat it.
        if (PollAfterSeconds != 0) hash ^= PollAfterSeconds.GetHashCode();
        hash ^= events_.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (Uid.Length != 0)
        {
            output.WriteRawTag(10);
            output.WriteString(Uid);
        }
        if (NextCursor.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(NextCursor);
        }
        // Zero is not written, so a receiver reads 0 both when the value was zero and when it was
        // missing.
        if (PollAfterSeconds != 0)
        {
            output.WriteRawTag(24);
            output.WriteSInt32(PollAfterSeconds);
        }
        // Each event is written as tag 34, a length and the event's bytes. An empty list writes
        // nothing.
        events_.WriteTo(ref output, _repeated_events_codec);
        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(ref output);
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (Uid.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Uid);
        if (NextCursor.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(NextCursor);
        if (PollAfterSeconds != 0) size += 1 + CodedOutputStream.ComputeSInt32Size(PollAfterSeconds);
        // Counts a tag byte, a length prefix and the body for every event in the list.
        size += events_.CalculateSize(_repeated_events_codec);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(PollResponse other)
    {
        if (other == null)
        {
            return;
        }
        if (other.Uid.Length != 0) Uid = other.Uid;
        if (other.NextCursor.Length != 0) NextCursor = other.NextCursor;
        if (other.PollAfterSeconds != 0) PollAfterSeconds = other.PollAfterSeconds;
        // Events are appended rather than replaced, so merging a response with 2 events into one
        // with 3 leaves 5.
        events_.Add(other.events_);
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
            {
                return;
            }
            switch (tag)
            {
                case 10:
                    Uid = input.ReadString();
                    break;
                case 18:
                    NextCursor = input.ReadString();
                    break;
                case 24:
                    // Zigzag decoding mirrors WriteSInt32 in the writer.
                    PollAfterSeconds = input.ReadSInt32();
                    break;
                case 34:
                    // Each tag-34 entry appends one event, so events spread across the stream
                    // build up in arrival order.
                    events_.AddEntriesFrom(ref input, _repeated_events_codec);
                    break;
                default:
                    // Unhandled tags are kept and written back unchanged after the known fields.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
}
