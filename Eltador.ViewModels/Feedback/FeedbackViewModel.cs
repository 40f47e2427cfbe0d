/*
 * Gathers the feedback form and sends it in three awaited steps: the metadata upload returns a
 * request, the message is zipped in memory and uploaded under that request, and then the request
 * is finished.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;
using Eltador.Feedback.Client;
using Eltador.Versioning.Adapter;

namespace Eltador.ViewModels.Feedback;

/// <summary>
/// The feedback form: name, e-mail and subject are required (the e-mail in its usual form); sending
/// uploads the report, then the message as a zip file, then finishes the upload.
/// </summary>
public class FeedbackViewModel(IFeedbackClient feedbackClient, IVersionReader versionReader) : INotifyPropertyChanged
{
    private string? _name;
    private string? _email;
    private string? _subject;
    private string? _message;

    public event PropertyChangedEventHandler? PropertyChanged;

    [Required]
    public string? Name { get => _name; set => Set(ref _name, value); }

    [Required]
    [EmailAddress]
    public string? Email { get => _email; set => Set(ref _email, value); }

    [Required]
    public string? Subject { get => _subject; set => Set(ref _subject, value); }

    public string? Message { get => _message; set => Set(ref _message, value); }

    public async Task SendFeedbackAsync()
    {
        // Adds the version, build date, OS and machine name to the form fields.
        var request = await feedbackClient.UploadMetaDataAsync(new FeedbackData
        {
            CustomerName = Name,
            CustomerEmail = Email,
            Subject = Subject,
            Message = Message,
            EltadorVersion = versionReader.ReadTechnicalVersion(),
            VersionBuildDate = versionReader.ReadBuildDate(),
            OsVersion = Environment.OSVersion.VersionString,
            Machine = Environment.MachineName,
        }).ConfigureAwait(false);
        // The progress reports go unobserved, and with CancellationToken.None the upload cannot be
        // cancelled from here.
        await feedbackClient.UploadFileAsync(request, ZipMessage(), new Progress<ByteCountProgress>(), CancellationToken.None).ConfigureAwait(false);
        await feedbackClient.FinishUploadAsync(request).ConfigureAwait(false);
    }

    private byte[] ZipMessage()
    {
        using var stream = new MemoryStream();
        // leaveOpen keeps the memory stream usable after the archive is disposed at the end of
        // this block, and that disposal must come before ToArray so the zip is complete.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(zip.CreateEntry("feedback.txt").Open(), Encoding.UTF8))
        {
            // A null subject or message becomes empty text: subject "Crash" with no message gives
            // "Crash" followed by two line breaks.
            writer.Write($"{Subject}\n\n{Message}");
        }
        return stream.ToArray();
    }

    private void Set(ref string? field, string? value, [CallerMemberName] string? propertyName = null)
    {
        // Strings compare by value, so setting the same text again raises nothing;
        // CallerMemberName supplies the property's name.
        if (field != value)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
