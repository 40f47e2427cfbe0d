using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace Chaos.NotificationManager.Adapter.Grpc;

[DebuggerDisplay("{ToString(),nq}")]
internal sealed class ReportEventsRequest : IMessage<ReportEventsRequest>, IBufferMessage
{
    private static readonly MessageParser<ReportEventsRequest> _parser = new MessageParser<ReportEventsRequest>(() => new ReportEventsRequest());
    private UnknownFieldSet _unknownFields;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageParser<ReportEventsRequest> Parser { get { return _parser; } }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor
    {
        get { return NotificationBackendGrpcClientReflection.Descriptor.MessageTypes[9]; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ReportEventsRequest()
    {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ReportEventsRequest(ReportEventsRequest other) : this()
    {
        deviceId_ = other.deviceId_;
        product_ = other.product_;
        productVersion_ = other.productVersion_;
        licensingMode_ = other.licensingMode_;
        os_ = other.os_;
        osVersion_ = other.osVersion_;
        hostName_ = other.hostName_;
        hostVersion_ = other.hostVersion_;
        hardware_ = other.hardware_ != null ? other.hardware_.Clone() : null;
        events_ = other.events_.Clone();
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ReportEventsRequest Clone()
    {
        return new ReportEventsRequest(this);
    }

    private string deviceId_ = "";

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string DeviceId
    {
        get { return deviceId_; }
        set { deviceId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    private string product_ = "";

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string Product
    {
        get { return product_; }
        set { product_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    private string productVersion_ = "";

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string ProductVersion
    {
        get { return productVersion_; }
        set { productVersion_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    private static readonly string LicensingModeDefaultValue = "";

    private string licensingMode_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string LicensingMode
    {
        get { return licensingMode_ ?? LicensingModeDefaultValue; }
        set { licensingMode_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool HasLicensingMode
    {
        get { return licensingMode_ != null; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void ClearLicensingMode()
    {
        licensingMode_ = null;
    }

    private static readonly string OsDefaultValue = "";

    private string os_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string Os
    {
        get { return os_ ?? OsDefaultValue; }
        set { os_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool HasOs
    {
        get { return os_ != null; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void ClearOs()
    {
        os_ = null;
    }

    private static readonly string OsVersionDefaultValue = "";

    private string osVersion_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string OsVersion
    {
        get { return osVersion_ ?? OsVersionDefaultValue; }
        set { osVersion_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool HasOsVersion
    {
        get { return osVersion_ != null; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void ClearOsVersion()
    {
        osVersion_ = null;
    }

    private static readonly string HostNameDefaultValue = "";

    private string hostName_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string HostName
    {
        get { return hostName_ ?? HostNameDefaultValue; }
        set { hostName_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool HasHostName
    {
        get { return hostName_ != null; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void ClearHostName()
    {
        hostName_ = null;
    }

    private static readonly string HostVersionDefaultValue = "";

    private string hostVersion_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string HostVersion
    {
        get { return hostVersion_ ?? HostVersionDefaultValue; }
        set { hostVersion_ = ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool HasHostVersion
    {
        get { return hostVersion_ != null; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void ClearHostVersion()
    {
        hostVersion_ = null;
    }

    private Value hardware_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public Value Hardware
    {
        get { return hardware_; }
        set { hardware_ = value; }
    }

    private static readonly FieldCodec<InteractionEvent> _repeated_events_codec
        = FieldCodec.ForMessage(90, InteractionEvent.Parser);
    private readonly RepeatedField<InteractionEvent> events_ = new RepeatedField<InteractionEvent>();

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public RepeatedField<InteractionEvent> Events
    {
        get { return events_; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as ReportEventsRequest);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool Equals(ReportEventsRequest other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (DeviceId != other.DeviceId) return false;
        if (Product != other.Product) return false;
        if (ProductVersion != other.ProductVersion) return false;
        if (LicensingMode != other.LicensingMode) return false;
        if (Os != other.Os) return false;
        if (OsVersion != other.OsVersion) return false;
        if (HostName != other.HostName) return false;
        if (HostVersion != other.HostVersion) return false;
        if (!object.Equals(Hardware, other.Hardware)) return false;
        if (!events_.Equals(other.events_)) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (DeviceId.Length != 0) hash ^= DeviceId.GetHashCode();
        if (Product.Length != 0) hash ^= Product.GetHashCode();
        if (ProductVersion.Length != 0) hash ^= ProductVersion.GetHashCode();
        if (HasLicensingMode) hash ^= LicensingMode.GetHashCode();
        if (HasOs) hash ^= Os.GetHashCode();
        if (HasOsVersion) hash ^= OsVersion.GetHashCode();
        if (HasHostName) hash ^= HostName.GetHashCode();
        if (HasHostVersion) hash ^= HostVersion.GetHashCode();
        if (hardware_ != null) hash ^= Hardware.GetHashCode();
        hash ^= events_.GetHashCode();
        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (DeviceId.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(DeviceId);
        }
        if (Product.Length != 0)
        {
            output.WriteRawTag(26);
            output.WriteString(Product);
        }
        if (ProductVersion.Length != 0)
        {
            output.WriteRawTag(34);
            output.WriteString(ProductVersion);
        }
        if (HasLicensingMode)
        {
            output.WriteRawTag(42);
            output.WriteString(LicensingMode);
        }
        if (HasOs)
        {
            output.WriteRawTag(50);
            output.WriteString(Os);
        }
        if (HasOsVersion)
        {
            output.WriteRawTag(58);
            output.WriteString(OsVersion);
        }
        if (HasHostName)
        {
            output.WriteRawTag(66);
            output.WriteString(HostName);
        }
        if (HasHostVersion)
        {
            output.WriteRawTag(74);
            output.WriteString(HostVersion);
        }
        if (hardware_ != null)
        {
            output.WriteRawTag(82);
            output.WriteMessage(Hardware);
        }
        events_.WriteTo(ref output, _repeated_events_codec);
        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(ref output);
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (DeviceId.Length != 0)
        {
            size += 1 + CodedOutputStream.ComputeStringSize(DeviceId);
        }
        if (Product.Length != 0)
        {
            size += 1 + CodedOutputStream.ComputeStringSize(Product);
        }
        if (ProductVersion.Length != 0)
        {
            size += 1 + CodedOutputStream.ComputeStringSize(ProductVersion);
        }
        if (HasLicensingMode)
        {
            size += 1 + CodedOutputStream.ComputeStringSize(LicensingMode);
        }
        if (HasOs)
        {
            size += 1 + CodedOutputStream.ComputeStringSize(Os);
        }
        if (HasOsVersion)
        {
            size += 1 + CodedOutputStream.ComputeStringSize(OsVersion);
        }
        if (HasHostName)
        {
            size += 1 + CodedOutputStream.ComputeStringSize(HostName);
        }
        if (HasHostVersion)
        {
            size += 1 + CodedOutputStream.ComputeStringSize(HostVersion);
        }
        if (hardware_ != null)
        {
            size += 1 + CodedOutputStream.ComputeMessageSize(Hardware);
        }
        size += events_.CalculateSize(_repeated_events_codec);
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(ReportEventsRequest other)
    {
        if (other == null)
        {
            return;
        }
        if (other.DeviceId.Length != 0)
        {
            DeviceId = other.DeviceId;
        }
        if (other.Product.Length != 0)
        {
            Product = other.Product;
        }
        if (other.ProductVersion.Length != 0)
        {
            ProductVersion = other.ProductVersion;
        }
        if (other.HasLicensingMode)
        {
            LicensingMode = other.LicensingMode;
        }
        if (other.HasOs)
        {
            Os = other.Os;
        }
        if (other.HasOsVersion)
        {
            OsVersion = other.OsVersion;
        }
        if (other.HasHostName)
        {
            HostName = other.HostName;
        }
        if (other.HasHostVersion)
        {
            HostVersion = other.HostVersion;
        }
        if (other.hardware_ != null)
        {
            if (hardware_ == null)
            {
                Hardware = new Value();
            }
            Hardware.MergeFrom(other.Hardware);
        }
        events_.Add(other.events_);
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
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
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 18:
                {
                    DeviceId = input.ReadString();
                    break;
                }
                case 26:
                {
                    Product = input.ReadString();
                    break;
                }
                case 34:
                {
                    ProductVersion = input.ReadString();
                    break;
                }
                case 42:
                {
                    LicensingMode = input.ReadString();
                    break;
                }
                case 50:
                {
                    Os = input.ReadString();
                    break;
                }
                case 58:
                {
                    OsVersion = input.ReadString();
                    break;
                }
                case 66:
                {
                    HostName = input.ReadString();
                    break;
                }
                case 74:
                {
                    HostVersion = input.ReadString();
                    break;
                }
                case 82:
                {
                    if (hardware_ == null)
                    {
                        Hardware = new Value();
                    }
                    input.ReadMessage(Hardware);
                    break;
                }
                case 90:
                {
                    events_.AddEntriesFrom(ref input, _repeated_events_codec);
                    break;
                }
            }
        }
    }
}
