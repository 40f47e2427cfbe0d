/*
 * Tells which licensing mode is in use. CloudLicensing is 0, so a message that leaves the field
 * unset reads back as CloudLicensing rather than LicenseServer.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Chaos.NotificationManager.Adapter.Dto;

/// <summary>Describes whether cloud licensing (CBS) or license server is used.</summary>
public enum LicensingMode
{
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("CloudLicensing")]
    CloudLicensing = 0,
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [OriginalName("LicenseServer")]
    LicenseServer = 1,
}
