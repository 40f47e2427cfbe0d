/*
 * Maps the adapter's enums to and from the lowercase strings used in gRPC messages. The
 * ToGrpcString overloads throw ArgumentOutOfRangeException for any value without a case, so a
 * newly added enum member fails loudly until it is mapped. The TryParseGrpcString overloads return
 * false on unknown text and still set the out value to a fallback. Callers must therefore check
 * the return value rather than the out value.
 */
using System;
using Metadata = Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager.Adapter.Client;

public static class GrpcEnumExtensions
{
	/// <summary>
	/// Eltador is the only product with a mapping; any other value throws.
	/// </summary>
	public static string ToGrpcString(this Metadata.ProductName productName)
		=> productName switch
		{
			Metadata.ProductName.Eltador => "eltador",
			_ => throw new ArgumentOutOfRangeException(nameof(productName), productName, null)
		};

	public static string ToGrpcString(this Metadata.OperatingSystem operatingSystem)
		=> operatingSystem switch
		{
			Metadata.OperatingSystem.Windows => "windows",
			Metadata.OperatingSystem.Mac => "macos",
			Metadata.OperatingSystem.Linux => "linux",
			_ => throw new ArgumentOutOfRangeException(nameof(operatingSystem), operatingSystem, null)
		};

	public static string ToGrpcString(this Metadata.LicensingMode licensingMode)
		=> licensingMode switch
		{
			Metadata.LicensingMode.CloudLicensing => "cloud_licensing",
			Metadata.LicensingMode.LicenseServer => "license_server",
			_ => throw new ArgumentOutOfRangeException(nameof(licensingMode), licensingMode, null)
		};

	public static string ToGrpcString(this InteractionEventType eventType)
		=> eventType switch
		{
			InteractionEventType.Seen => "seen",
			InteractionEventType.Dismissed => "dismissed",
			InteractionEventType.Clicked => "clicked",
			InteractionEventType.Snoozed => "snoozed",
			InteractionEventType.ActionInvoked => "action_invoked",
			_ => throw new ArgumentOutOfRangeException(nameof(eventType), eventType, null)
		};

	/// <summary>
	/// Wire names do not always follow the member names: ThreeDsMax is sent as
	/// "3ds_max".
	/// </summary>
	public static string ToGrpcString(this Metadata.HostName hostName)
		=> hostName switch
		{
			Metadata.HostName.Internal => "internal",
			Metadata.HostName.SketchUp => "sketchup",
			Metadata.HostName.Revit => "revit",
			Metadata.HostName.Rhino => "rhino",
			Metadata.HostName.Archicad => "archicad",
			Metadata.HostName.Vectorworks => "vectorworks",
			Metadata.HostName.ThreeDsMax => "3ds_max",
			Metadata.HostName.Maya => "maya",
			Metadata.HostName.Vantage => "vantage",
			_ => throw new ArgumentOutOfRangeException(nameof(hostName), hostName, null)
		};

	/// <summary>
	/// Matching is exact and case-sensitive, so "Critical" or a null string fall to the default
	/// branch without throwing.
	/// </summary>
	public static bool TryParseGrpcString(string severityStr, out Metadata.NotificationSeverity severity)
	{
		switch (severityStr)
		{
			case "informational":
				severity = Metadata.NotificationSeverity.Informational;
				return true;

			case "important":
				severity = Metadata.NotificationSeverity.Important;
				return true;

			case "critical":
				severity = Metadata.NotificationSeverity.Critical;
				return true;

			// The fallback equals the result for "informational", so for example "urgent" and
			// "informational" yield the same out value; only the returned bool tells them apart.
			default:
				severity = Metadata.NotificationSeverity.Informational;
				return false;
		}
	}

	public static bool TryParseGrpcString(string hintStr, out Metadata.NotificationPresentationHint hint)
	{
		switch (hintStr)
		{
			case "passive":
				hint = Metadata.NotificationPresentationHint.Passive;
				return true;

			case "normal":
				hint = Metadata.NotificationPresentationHint.Normal;
				return true;

			case "banner":
				hint = Metadata.NotificationPresentationHint.Banner;
				return true;

			case "attention":
				hint = Metadata.NotificationPresentationHint.Attention;
				return true;

			// As with severity, the fallback Passive is also a valid parse result, so the returned
			// bool is the only sign of failure.
			default:
				hint = Metadata.NotificationPresentationHint.Passive;
				return false;
		}
	}

	public static bool TryParseGrpcString(string kindStr, out Metadata.NotificationActionKind kind)
	{
		switch (kindStr)
		{
			case "button":
				kind = Metadata.NotificationActionKind.Button;
				return true;

			case "link":
				kind = Metadata.NotificationActionKind.Link;
				return true;

			// Unknown kinds yield Button, the same value as a real "button".
			default:
				kind = Metadata.NotificationActionKind.Button;
				return false;
		}
	}

	public static bool TryParseGrpcString(string typeStr, out Metadata.NotificationActionType type)
	{
		switch (typeStr)
		{
			case "open_url":
				type = Metadata.NotificationActionType.OpenUrl;
				return true;

			// OpenUrl is the only known action type, so any other text still yields OpenUrl with
			// false returned.
			default:
				type = Metadata.NotificationActionType.OpenUrl;
				return false;
		}
	}
}
