// ReSharper disable once CheckNamespace

namespace Chaos.NotificationManager.Adapter.Dto;

/// <summary>
/// Holds one client's identity and environment for value comparison. Every property is required and
/// init-only, so an instance must be fully set in its object initializer and no property can be
/// reassigned afterwards.
/// </summary>
public class ClientInfo : IEquatable<ClientInfo>
{
    public required string DeviceId { get; init; }

    public required ProductName ProductName { get; init; }

    public required string ProductVersion { get; init; }

    public required string ProductLanguage { get; init; }

    public required LicensingMode LicensingMode { get; init; }

    public required OperatingSystem OperatingSystem { get; init; }

    public required string OperatingSystemVersion { get; init; }

    public required HostName HostName { get; init; }

    public required string HostVersion { get; init; }

    /// <summary>
    /// Compared with object.Equals, so two separately built Hardware values count as equal only if
    /// their type overrides Equals; otherwise reference identity decides.
    /// </summary>
    public required object Hardware { get; init; }

    public bool Equals(ClientInfo? other)
    {
        if (other is null)
            return false;
        if (ReferenceEquals(this, other))
            return true;

        // String properties are compared with ==, which is ordinal and case-sensitive, so a
        // ProductLanguage that differs from another only in letter case makes the two instances
        // unequal.
        return DeviceId == other.DeviceId &&
               ProductName == other.ProductName &&
               ProductVersion == other.ProductVersion &&
               ProductLanguage == other.ProductLanguage &&
               LicensingMode == other.LicensingMode &&
               OperatingSystem == other.OperatingSystem &&
               OperatingSystemVersion == other.OperatingSystemVersion &&
               HostName == other.HostName &&
               HostVersion == other.HostVersion &&
               Equals(Hardware, other.Hardware);
    }

    public override bool Equals(object? obj) => Equals(obj as ClientInfo);

    public override int GetHashCode()
    {
        // HashCode is seeded per process, so these hashes must not be stored or compared across
        // processes.
        var hashCode = new HashCode();
        hashCode.Add(DeviceId);
        hashCode.Add(ProductName);
        hashCode.Add(ProductVersion);
        hashCode.Add(ProductLanguage);
        hashCode.Add(LicensingMode);
        hashCode.Add(OperatingSystem);
        hashCode.Add(OperatingSystemVersion);
        hashCode.Add(HostName);
        hashCode.Add(HostVersion);
        hashCode.Add(Hardware);
        return hashCode.ToHashCode();
    }

    /// <summary>
    /// Static object.Equals returns true for two nulls and false when only one is null, and only
    /// then calls Equals(ClientInfo).
    /// </summary>
    public static bool operator ==(ClientInfo? left, ClientInfo? right) => Equals(left, right);

    public static bool operator !=(ClientInfo? left, ClientInfo? right) => !Equals(left, right);
}
