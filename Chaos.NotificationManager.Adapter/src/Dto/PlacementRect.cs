/*
 * Carries a window rectangle as four double edges in a protobuf message. InternalWriteTo and
 * CalculateSize emit only the edges that are non-zero, each as a fixed 64-bit value.
 * InternalMergeFrom reads the edges back by tag and keeps any tag it does not handle in
 * _unknownFields, so those fields survive a round trip. Equals, GetHashCode, the copy constructor
 * and MergeFrom all walk the same four edges plus the unknown set, so a new field has to be added
 * to every one of them.
 */
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pb = global::Google.Protobuf;

namespace Chaos.NotificationManager.Adapter.Dto;

/// <summary>Represents a rectangle using left, top, right, and bottom coordinates.</summary>
[DebuggerDisplay("{ToString(),nq}")]
public sealed class PlacementRect : IMessage<PlacementRect>,
    pb::IBufferMessage
{
    /// <summary>
    /// Stays null until input brings a tag this type does not handle. Every method that reads it
    /// checks for null or hands it to a helper that accepts null.
    /// </summary>
    private UnknownFieldSet _unknownFields;
    /// <summary>
    /// A single shared parser whose factory builds an empty rect for each parse.
    /// </summary>
    private static readonly MessageParser<PlacementRect> _parser = new(() => new());

    /// <summary>Field number for the "left" field.</summary>
    public const int LeftFieldNumber = 1;

    /// <summary>
    /// The default 0 also means "not set": a zero edge is never written, and a merge never copies a
    /// zero edge.
    /// </summary>
    private double left_;

    /// <summary>Field number for the "top" field.</summary>
    public const int TopFieldNumber = 2;

    private double top_;

    /// <summary>Field number for the "right" field.</summary>
    public const int RightFieldNumber = 3;

    private double right_;

    /// <summary>Field number for the "bottom" field.</summary>
    public const int BottomFieldNumber = 4;

    private double bottom_;

    /// <summary>Gets the parser.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageParser<PlacementRect> Parser => _parser;

    /// <summary>Gets the message descriptor.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => NotificationLocalDtosReflection.Descriptor.MessageTypes[0];

    /// <summary>
    /// Gives code that holds only an IMessage the same static descriptor, which is entry 0 of the
    /// reflection message list.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    /// <summary>
    ///     Creates a new PlacementRect instance with default values.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PlacementRect()
    {
    }

    /// <summary>
    ///     Creates a deep copy of another instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PlacementRect(PlacementRect other) : this()
    {
        // The doubles are copied by value. Only the unknown field set is cloned, so the copy and
        // the source never share it.
        left_ = other.left_;
        top_ = other.top_;
        right_ = other.right_;
        bottom_ = other.bottom_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    ///     Creates a deep copy of this instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PlacementRect Clone() => new(this);

    /// <summary>
    ///     Gets the left coordinate of the rectangle.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Left
    {
        // The setters accept any double, including NaN. Nothing ties Left to Right or Top to
        // Bottom, so a rect with Left greater than Right can be stored and sent.
        get => left_;
        set => left_ = value;
    }

    /// <summary>
    ///     Gets the top coordinate of the rectangle.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Top
    {
        get => top_;
        set => top_ = value;
    }

    /// <summary>
    ///     Gets the right coordinate of the rectangle.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Right
    {
        get => right_;
        set => right_ = value;
    }

    /// <summary>
    ///     Gets the bottom coordinate of the rectangle.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Bottom
    {
        get => bottom_;
        set => bottom_ = value;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) => Equals(other as PlacementRect);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PlacementRect other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        // Edges are compared by bit pattern rather than with ==. Two NaN edges with the same bits
        // count as equal, and 0.0 and -0.0 count as different.
        if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Left, other.Left))
        {
            return false;
        }

        if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Top, other.Top))
        {
            return false;
        }

        if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Right, other.Right))
        {
            return false;
        }

        if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Bottom, other.Bottom))
        {
            return false;
        }

        // Unknown fields count toward equality, so two rects with equal edges but different unread
        // fields are not equal.
        return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        // Starts at 1 and XORs in only the non-zero edges. Equal edges cancel each other: Left 5
        // and Top 5 with the other two edges at 0 give a hash of 1, the same as an empty rect.
        var hash = 1;
        if (Left != 0D)
        {
            hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Left);
        }

        if (Top != 0D)
        {
            hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Top);
        }

        if (Right != 0D)
        {
            hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Right);
        }

        if (Bottom != 0D)
        {
            hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Bottom);
        }

        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }

        return hash;
    }

    /// <summary>
    /// Produces JSON text for debugging, which the DebuggerDisplay attribute on the class also
    /// shows.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() => pb::JsonFormatter.ToDiagnosticString(this);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) => output.WriteRawMessage(this);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
    {
        // Each tag is the field number shifted left three bits, OR'd with wire type 1 (fixed
        // 64-bit). Left is (1<<3)|1 = 9, Top 17, Right 25 and Bottom 33. InternalMergeFrom matches
        // these exact values. Because -0.0 != 0D is false, a negative-zero edge is skipped and
        // reads back as 0.0.
        if (Left != 0D)
        {
            output.WriteRawTag(9);
            output.WriteDouble(Left);
        }

        if (Top != 0D)
        {
            output.WriteRawTag(17);
            output.WriteDouble(Top);
        }

        if (Right != 0D)
        {
            output.WriteRawTag(25);
            output.WriteDouble(Right);
        }

        if (Bottom != 0D)
        {
            output.WriteRawTag(33);
            output.WriteDouble(Bottom);
        }

        // Unknown fields are written after the known edges, so whatever was read but not handled
        // is passed on unchanged.
        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(ref output);
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        // Each non-zero edge costs one tag byte plus eight bytes of double. A rect with all four
        // edges set is 36 bytes before unknown fields. The skip rules here must match
        // InternalWriteTo exactly, or the computed length will not match the bytes written.
        var size = 0;
        if (Left != 0D)
        {
            size += 1 + 8;
        }

        if (Top != 0D)
        {
            size += 1 + 8;
        }

        if (Right != 0D)
        {
            size += 1 + 8;
        }

        if (Bottom != 0D)
        {
            size += 1 + 8;
        }

        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }

        return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PlacementRect other)
    {
        // A null source leaves this rect unchanged.
        if (other == null)
        {
            return;
        }

        // Only non-zero edges overwrite. Merging a rect whose Left is 0 keeps this rect's Left, so
        // a merge can never reset an edge to zero.
        if (other.Left != 0D)
        {
            Left = other.Left;
        }

        if (other.Top != 0D)
        {
            Top = other.Top;
        }

        if (other.Right != 0D)
        {
            Right = other.Right;
        }

        if (other.Bottom != 0D)
        {
            Bottom = other.Bottom;
        }

        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) => input.ReadRawMessage(this);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
    {
        uint tag;
        // ReadTag returns 0 at the end of input, which ends the loop.
        while ((tag = input.ReadTag()) != 0)
        {
            // The wire type is in the low three bits of the tag, and 4 marks the end of a group.
            if ((tag & 7) == 4)
            {
                // Abort on any end group tag.
                return;
            }

            switch (tag)
            {
                default:
                    // Any other tag is kept rather than dropped. That includes a known field sent
                    // with a different wire type: tag 10 is field 1 as length-delimited, so it
                    // goes to the unknown set instead of setting Left.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 9:
                {
                    // If the same tag appears twice, the later value overwrites the earlier one,
                    // so the last Left in the input wins.
                    Left = input.ReadDouble();
                    break;
                }
                case 17:
                {
                    Top = input.ReadDouble();
                    break;
                }
                case 25:
                {
                    Right = input.ReadDouble();
                    break;
                }
                case 33:
                {
                    Bottom = input.ReadDouble();
                    break;
                }
            }
        }
    }
}
