/*
 * Full metadata that UploadMetaDataAsync posts. It adds renderer, license, hardware, OS, user and
 * account details to the base fields, and every value is an optional string.
 */
namespace Eltador.Feedback.Client;

using Eltador.Feedback.Dto;

public class FeedbackData : MinimalFeedbackData
{
	public string? RendererVersion { get; set; }

	public string? CustomerName { get; set; }

	public string? Message { get; set; }

	public string? LicenseError { get; set; }

	public string? LicenseType { get; set; }

	/// <summary>
	/// Kept as a string rather than a DateTime, so it is sent in whatever format the caller
	/// supplies.
	/// </summary>
	public string? VersionBuildDate { get; set; }

	public string? DefaultGpu { get; set; }

	public string? GpuInfo { get; set; }

	public string? CpuInfo { get; set; }

	public string? MemoryInfo { get; set; }

	public string? OsVersion { get; set; }

	public string? UserName { get; set; }

	public string? Machine { get; set; }

	public string? ProgramVersion { get; set; }

	public string? Language { get; set; }

	public string? MachineFingerprint { get; set; }

	public string? AccountId { get; set; }

	public string? RendererErrorCode { get; set; }
}
