/*
 * Criteria for filtering stored feedback. Each text criterion is an optional SearchTerm, and From
 * and Until give an optional time range.
 */
namespace Eltador.Feedback.Dto;

using Eltador.WebServices;

public class FilterFeedbackRequest
{
	public SearchTerm? License { get; set; }

	public SearchTerm? Fingerprint { get; set; }

	public SearchTerm? Email { get; set; }

	public SearchTerm? UserName { get; set; }

	public SearchTerm? Machine { get; set; }

	public DateTime? From { get; set; }

	public DateTime? Until { get; set; }

	public SearchTerm? Subject { get; set; }

	public SearchTerm? Message { get; set; }

	public SearchTerm? EltadorVersion { get; set; }

	public SearchTerm? RendererVersion { get; set; }

	public SearchTerm? ErrorCode { get; set; }

	public SearchTerm? Gpu { get; set; }

	public SearchTerm? Processor { get; set; }

	public SearchTerm? MainMemory { get; set; }

	public SearchTerm? OsVersion { get; set; }

	public SearchTerm? HostApplication { get; set; }

	/// <summary>
	/// A plain nullable integer, unlike the SearchTerm criteria above.
	/// </summary>
	public int? FeedbackFlag { get; set; }
}
