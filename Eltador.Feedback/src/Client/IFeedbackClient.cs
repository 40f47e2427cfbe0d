/*
 * Contract for the three-step feedback upload: send the metadata, upload the file to the returned
 * URL, then finish by request id.
 */
namespace Eltador.Feedback.Client;

using Eltador.Feedback.Dto;

public interface IFeedbackClient
{
	Task<OngoingFeedbackRequest> UploadMetaDataAsync(FeedbackData feedbackData);

	Task UploadFileAsync(OngoingFeedbackRequest ongoingFeedbackRequest, byte[] fileData, IProgress<ByteCountProgress> progress, CancellationToken cancellationToken);

	Task FinishUploadAsync(OngoingFeedbackRequest ongoingFeedbackRequest);
}
