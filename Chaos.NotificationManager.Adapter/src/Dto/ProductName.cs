/*
 * Names the product a message concerns. Its only value is 0, so every message reads back as this
 * product whether or not the field is set.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Chaos.NotificationManager.Adapter.Dto;

/// <summary>Specifies the name of the supported product.</summary>
public enum ProductName
{
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Eltador")]
    Eltador = 0,
}
