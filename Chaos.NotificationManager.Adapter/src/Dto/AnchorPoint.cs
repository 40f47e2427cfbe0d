using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Chaos.NotificationManager.Adapter.Dto;

/// <summary>The anchor point at which notifications are aligned in a bundle.</summary>
public enum AnchorPoint
{
    /// <summary>Notifications aligned at the top-left corner.</summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("TopLeft")]
    TopLeft = 0,

    /// <summary>Notifications aligned at the top-right corner.</summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("TopRight")]
    TopRight = 1,

    /// <summary>Notifications aligned at the bottom-left corner.</summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("BottomLeft")]
    BottomLeft = 2,

    /// <summary>Notifications aligned at the bottom-right corner.</summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("BottomRight")]
    BottomRight = 3,
}
