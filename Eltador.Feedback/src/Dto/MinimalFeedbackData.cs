/*
 * Base feedback fields that FeedbackData extends, all of them optional strings.
 */
namespace Eltador.Feedback.Dto;

public class MinimalFeedbackData
{
	public string? EltadorVersion { get; set; }

	public string? LicenseId { get; set; }

	public string? CustomerEmail { get; set; }

	public string? Subject { get; set; }
}
