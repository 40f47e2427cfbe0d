/*
 * Server reply to the metadata upload: finish_upload uses Id, and the file PUT uses UploadUrl.
 */
namespace Eltador.Feedback.Dto;

public class OngoingFeedbackRequest
{
	public long Id { get; set; }

	public string UploadUrl { get; set; }
}
