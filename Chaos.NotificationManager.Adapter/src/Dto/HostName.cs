/*
 * Names the host application in a message, using fixed integer values that travel on the wire.
 * Peers must agree on every number: a value that changes on one side decodes as a different host
 * on the other.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Chaos.NotificationManager.Adapter.Dto;

/// <summary>Specifies the name of the supported host application.</summary>
public enum HostName
{
    /// <summary>
    /// Internal is 0, the value an unset enum field has, so a message that never names a host reads
    /// back as Internal.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Internal")]
    Internal = 0,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("SketchUp")]
    SketchUp = 1,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Revit")]
    Revit = 2,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Rhino")]
    Rhino = 3,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Archicad")]
    Archicad = 4,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Vectorworks")]
    Vectorworks = 5,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("ThreeDsMax")]
    ThreeDsMax = 6,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Maya")]
    Maya = 7,
    /// <summary>
    /// A number above 8 from a peer still parses. It is kept as a plain integer with no name.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("Vantage")]
    Vantage = 8,
}
