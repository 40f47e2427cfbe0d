/*
 * Sends feedback to a web service in three steps. First it posts metadata to request_upload, which
 * returns an id and an upload URL. Next it PUTs the zip bytes to that URL, reporting progress,
 * with no timeout. Last it posts to finish_upload/{id}. The steps must run in this order, because
 * the later two need the returned request.
 */
namespace Eltador.Feedback.Client;

using Eltador.Feedback.Dto;
using Eltador.Network;
using Eltador.WebServices;
using System.Net.Http.Headers;
using static Eltador.Network.HttpProviderExtensions;

public class FeedbackClient : IFeedbackClient
{
	private readonly IHttpProvider _httpProvider;
	private readonly IWebServiceEndpoint _endpoint;

	public FeedbackClient(
		IHttpProvider httpProvider,
		IWebServiceEndpoint endpoint)
	{
		_httpProvider = httpProvider;
		_endpoint = endpoint;
	}

	Uri BaseUri => _endpoint.Uri;

	public async Task<OngoingFeedbackRequest> UploadMetaDataAsync(FeedbackData feedbackData)
	{
		// Resolved against BaseUri, so the base needs a trailing slash; without one, its last path
		// segment is replaced by request_upload.
		var requestUploadUri = new Uri(BaseUri, "request_upload");

		return await _httpProvider
			.PostAsync<FeedbackData, OngoingFeedbackRequest>(requestUploadUri, feedbackData)
			.ConfigureAwait(false);
	}

	public async Task UploadFileAsync(OngoingFeedbackRequest ongoingFeedbackRequest, byte[] fileData, IProgress<ByteCountProgress> progress, CancellationToken cancellationToken)
	{
		var uploadContent = new ProgressReportingByteArrayContent(fileData, progress);
		uploadContent.Headers.ContentType = new MediaTypeHeaderValue("application/zip");

		var uploadUri = new Uri(ongoingFeedbackRequest.UploadUrl);

		// An infinite timeout is passed here, so stopping a long upload is left to
		// cancellationToken.
		using var response = await _httpProvider.PutAsync(uploadUri, uploadContent, cancellationToken, Timeout.InfiniteTimeSpan).ConfigureAwait(false);

		response.EnsureSuccessStatusCode();
	}

	public async Task FinishUploadAsync(OngoingFeedbackRequest ongoingFeedbackRequest)
	{
		var uploadUri = new Uri(BaseUri, $"finish_upload/{ongoingFeedbackRequest.Id}");

		// The body is empty, because the request id in the path is what identifies the upload.
		using var response = await _httpProvider.PostAsync(uploadUri, new StringContent(string.Empty)).ConfigureAwait(false);

		response.EnsureSuccessStatusCode();
	}
}
