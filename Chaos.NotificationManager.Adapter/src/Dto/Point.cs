/*
 * Carries a two-dimensional point as two double coordinates in a protobuf message. Only non-zero
 * coordinates are written, each as a fixed 64-bit value, and the parse loop reads them back by
 * tag. Tags it does not handle are kept in _unknownFields and written out again. Equality,
 * hashing, copying and merging all cover X, Y and that unknown set.
 */
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pb = global::Google.Protobuf;

namespace Chaos.NotificationManager.Adapter.Dto;

/// <summary>Represents a two-dimensional point using X and Y coordinates.</summary>
[DebuggerDisplay("{ToString(),nq}")]
public sealed class Point : IMessage<Point>,
    pb::IBufferMessage
{
    /// <summary>
    /// Stays null until a tag this type does not handle is read.
    /// </summary>
    private UnknownFieldSet _unknownFields;
    private static readonly MessageParser<Point> _parser = new(() => new());

    /// <summary>Field number for the "x" field.</summary>
    public const int XFieldNumber = 1;

    /// <summary>
    /// A zero coordinate counts as unset: it is not written, not hashed and not copied by a merge.
    /// </summary>
    private double x_;

    /// <summary>Field number for the "y" field.</summary>
    public const int YFieldNumber = 2;

    private double y_;

    /// <summary>Gets the parser.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageParser<Point> Parser => _parser;

    /// <summary>Gets the message descriptor.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => NotificationLocalDtosReflection.Descriptor.MessageTypes[1];

    /// <summary>
    /// Gives code that holds only an IMessage entry 1 of the reflection message list.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    /// <summary>
    ///     Creates a new Point instance with default values.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Point()
    {
    }

    /// <summary>
    ///     Creates a deep copy of another instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Point(Point other) : this()
    {
        // The coordinates are copied by value, and the unknown set is cloned so the two points do
        // not share it.
        x_ = other.x_;
        y_ = other.y_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    ///     Creates a deep copy of this instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Point Clone() => new(this);

    /// <summary>
    ///     Gets or sets the X coordinate.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double X
    {
        // Any double is accepted, including NaN and infinities.
        get => x_;
        set => x_ = value;
    }

    /// <summary>
    ///     Gets or sets the Y coordinate.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Y
    {
        get => y_;
        set => y_ = value;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) => Equals(other as Point);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(Point other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        // Coordinates are compared by bit pattern, so 0.0 and -0.0 differ here even though ==
        // treats them as equal.
        if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(X, other.X))
        {
            return false;
        }

        if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Y, other.Y))
        {
            return false;
        }

        // Points with equal coordinates but different unread fields are not equal.
        return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        // Equal coordinates cancel under XOR: X 3 and Y 3 hash to 1, the same as the origin.
        var hash = 1;
        if (X != 0D)
        {
            hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(X);
        }

        if (Y != 0D)
        {
            hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Y);
        }

        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }

        return hash;
    }

    /// <summary>
    /// JSON text for debugging, which the DebuggerDisplay attribute on the class also shows.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() => pb::JsonFormatter.ToDiagnosticString(this);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) => output.WriteRawMessage(this);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output)
    {
        // X is tag (1<<3)|1 = 9 and Y is (2<<3)|1 = 17, each followed by eight bytes. A zero or
        // negative-zero coordinate is skipped, and on read it comes back as 0.0.
        if (X != 0D)
        {
            output.WriteRawTag(9);
            output.WriteDouble(X);
        }

        if (Y != 0D)
        {
            output.WriteRawTag(17);
            output.WriteDouble(Y);
        }

        // Fields that were kept from input are written back after X and Y.
        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(ref output);
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        // Nine bytes per non-zero coordinate, so (2, 0) is 9 bytes and (2, 5) is 18. This must
        // skip the same coordinates InternalWriteTo skips.
        var size = 0;
        if (X != 0D)
        {
            size += 1 + 8;
        }

        if (Y != 0D)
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
    public void MergeFrom(Point other)
    {
        // A null source leaves this point unchanged.
        if (other == null)
        {
            return;
        }

        // A zero coordinate in the source never overwrites, so a merge cannot move a coordinate
        // back to zero.
        if (other.X != 0D)
        {
            X = other.X;
        }

        if (other.Y != 0D)
        {
            Y = other.Y;
        }

        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Values read from the stream overwrite the current ones. Coordinates missing from the stream
    /// keep their present values.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) => input.ReadRawMessage(this);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input)
    {
        uint tag;
        // A tag of 0 means the end of input and stops the loop.
        while ((tag = input.ReadTag()) != 0)
        {
            // Wire type 4 in the low three bits ends a group.
            if ((tag & 7) == 4)
            {
                // Abort on any end group tag.
                return;
            }

            switch (tag)
            {
                default:
                    // Tags other than 9 and 17 go to the unknown set. That includes field 1 or 2
                    // sent with another wire type.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 9:
                {
                    // If a tag repeats, the later value wins.
                    X = input.ReadDouble();
                    break;
                }
                case 17:
                {
                    Y = input.ReadDouble();
                    break;
                }
            }
        }
    }
}
