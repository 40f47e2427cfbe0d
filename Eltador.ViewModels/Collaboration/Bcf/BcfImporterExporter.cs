/*
 * Writes collaboration issues into a BCF 2.1 zip and reads such a zip back into issues saved
 * through a provider. Export writes the version and project entries first. Then, for each issue,
 * it writes a folder named by the topic guid holding the markup and the viewpoint, plus a PNG
 * snapshot when the provider can supply the image. Import rejects a file that is not a zip or
 * lacks bcf.version, and one whose project name differs from the document's name. It then walks
 * every markup entry and uses that entry's folder prefix to find the topic's viewpoint and
 * snapshot. The helpers convert XML and coordinates with the invariant culture, so numbers and
 * dates read the same in any locale.
 */
using System.Globalization;
using System.IO.Compression;
using System.Xml.Linq;
using GlmSharp;
using SkiaSharp;

namespace Eltador.ViewModels.Collaboration.Bcf;

/// <summary>
/// BCF 2.1 files: a zip with bcf.version, project.bcfp (the document's name) and a folder a topic
/// holding markup.bcf (title, description, status, dates), viewpoint.bcfv (the camera) and
/// snapshot.png (the screenshot).
/// </summary>
public class BcfImporterExporter : IBcfImporterExporter
{
    /// <summary>
    /// Both export and import build a topic's entry paths from these names, so the two sides agree
    /// on the folder layout.
    /// </summary>
    private const string Markup = "markup.bcf";
    private const string ViewpointFile = "viewpoint.bcfv";
    private const string Snapshot = "snapshot.png";

    public async Task ExportAsync(IEnumerable<ICollaborationIssue> issues, ICollaborationIssuesProvider issuesProvider, string documentName, string filename)
    {
        await using var file = File.Create(filename);
        // Using declarations dispose in reverse order, so the archive writes its central directory
        // into the file stream before the file is closed.
        using var zip = new ZipArchive(file, ZipArchiveMode.Create);
        Write(zip, "bcf.version", new XElement("Version", new XAttribute("VersionId", "2.1"), new XElement("DetailedVersion", "2.1")));
        Write(zip, "project.bcfp", new XElement("ProjectExtension",
            new XElement("Project", new XAttribute("ProjectId", Guid.NewGuid()), new XElement("Name", documentName))));
        foreach (var issue in issues)
        {
            // An embedded issue reuses its StorageId as topic guid and folder name; any other
            // issue gets a fresh guid on every export.
            var topic = issue is IEmbeddedCollaborationIssue embedded ? embedded.StorageId : Guid.NewGuid();
            var viewpoint = new XElement("Viewpoints", new XAttribute("Guid", Guid.NewGuid()), new XElement("Viewpoint", ViewpointFile));
            // The snapshot is written only when the image id is non-empty, the provider can serve
            // images and it returns a bitmap; otherwise the Viewpoints element carries no Snapshot
            // child.
            if (issue.DefaultViewport.Image != Guid.Empty && issuesProvider is ICollaborationImageProvider images
                && await images.GetImageAsync(issue.DefaultViewport.Image, CancellationToken.None).ConfigureAwait(false) is { } bitmap)
            {
                using (bitmap)
                using (var png = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                {
                    // In Create mode a zip archive allows one open entry at a time, so this stream
                    // is closed before Write opens the markup entry.
                    await using var entry = zip.CreateEntry($"{topic}/{Snapshot}").Open();
                    png.SaveTo(entry);
                }
                viewpoint.Add(new XElement("Snapshot", Snapshot));
            }
            // TopicStatus carries the state's display name, for example "In progress", which
            // FromName matches case-insensitively on import; dates use the round-trip "o" format.
            Write(zip, $"{topic}/{Markup}", new XElement("Markup",
                new XElement("Topic", new XAttribute("Guid", topic), new XAttribute("TopicStatus", issue.State.Name),
                    new XElement("Title", issue.Title),
                    new XElement("CreationDate", issue.CreationDate.ToString("o", CultureInfo.InvariantCulture)),
                    new XElement("ModifiedDate", issue.LastModifiedDate.ToString("o", CultureInfo.InvariantCulture)),
                    new XElement("Description", issue.Description)),
                viewpoint));
            var visualization = new XElement("VisualizationInfo", new XAttribute("Guid", Guid.NewGuid()));
            // Without a camera the viewpoint file still gets written with just its root element,
            // and import then finds no PerspectiveCamera.
            if (issue.DefaultViewport.CameraPosition is { } camera)
            {
                visualization.Add(new XElement("PerspectiveCamera",
                    Point("CameraViewPoint", camera.Position), Point("CameraDirection", camera.Direction), Point("CameraUpVector", camera.Up),
                    new XElement("FieldOfView", 60)));
            }
            Write(zip, $"{topic}/{ViewpointFile}", visualization);
        }
    }

    /// <summary>
    /// Returns InvalidProject when the file is not a zip (OpenZip gives null) or has no
    /// bcf.version.
    /// </summary>
    public async Task<BcfImportResult> ImportAsync(IEmbeddedCollaborationIssuesProvider issuesProvider, string documentName, string filename)
    {
        using var zip = OpenZip(filename);
        if (zip?.GetEntry("bcf.version") == null)
        {
            return new BcfImportResult(BcfImportStates.InvalidProject, null, []);
        }
        // A missing project.bcfp or Name element yields null, which passes the name check; a
        // project named "Tower" imports into a document named "Tower", but not into one named
        // "Annex".
        var projectName = zip.GetEntry("project.bcfp") is { } project ? Read(project).Descendants("Name").FirstOrDefault()?.Value : null;
        if (projectName != null && projectName != documentName)
        {
            return new BcfImportResult(BcfImportStates.IncompatibleWithActiveDocument, projectName, []);
        }
        var invalid = new List<(Guid Id, string Title)>();
        // Every entry whose file name is markup.bcf, at any folder depth, is one topic.
        foreach (var markupEntry in zip.Entries.Where(e => e.Name == Markup))
        {
            // Cuts the file name off the full path, so "abc/markup.bcf" gives "abc/", trailing
            // slash included, ready for the sibling names.
            var folder = markupEntry.FullName[..^Markup.Length];
            var topic = Read(markupEntry).Element("Topic");
            var title = topic?.Element("Title")?.Value;
            // A topic with no Topic element, a blank title or an unreadable guid is not saved; it
            // is reported with its guid (or Guid.Empty) and its title (or an empty string).
            if (topic == null || string.IsNullOrWhiteSpace(title) || !Guid.TryParse(topic.Attribute("Guid")?.Value, out var topicId))
            {
                invalid.Add((Guid.TryParse(topic?.Attribute("Guid")?.Value, out var id) ? id : Guid.Empty, title ?? string.Empty));
                continue;
            }
            // A readable creation date is taken as UTC (a value with an offset is shifted to UTC)
            // and gives an issue with a new storage id; otherwise the provider creates the issue.
            var issue = DateTime.TryParse(topic.Element("CreationDate")?.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var created)
                ? new EmbeddedCollaborationIssue(Guid.NewGuid(), created)
                : issuesProvider.CreateIssue();
            issue.Title = title;
            issue.Description = topic.Element("Description")?.Value ?? string.Empty;
            // A missing or unknown status becomes Unknown.
            issue.State = CollaborationIssueState.FromName(topic.Attribute("TopicStatus")?.Value);
            if (zip.GetEntry(folder + ViewpointFile) is { } viewpointEntry
                && Read(viewpointEntry).Element("PerspectiveCamera") is { } camera)
            {
                issue.DefaultViewport.CameraPosition = new IssueCamera(ReadPoint(camera, "CameraViewPoint"), ReadPoint(camera, "CameraDirection"), ReadPoint(camera, "CameraUpVector"));
            }
            if (zip.GetEntry(folder + Snapshot) is { } snapshotEntry)
            {
                await using var stream = snapshotEntry.Open();
                // SkiaSharp's Decode returns null for data it cannot decode, and then the issue
                // keeps no image.
                using var bitmap = SKBitmap.Decode(stream);
                if (bitmap != null)
                {
                    issue.DefaultViewport.Image = await issuesProvider.StoreImageAsync(bitmap).ConfigureAwait(false);
                }
            }
            // Each topic is saved as soon as it is read, so topics saved earlier stay saved if a
            // later entry throws, for example on XML that is not well-formed.
            await issuesProvider.SaveIssueAsync(issue, CancellationToken.None).ConfigureAwait(false);
        }
        return new BcfImportResult(BcfImportStates.Success, projectName, invalid);
    }

    /// <summary>The file as a zip archive; null for a file that is not one.</summary>
    private static ZipArchive? OpenZip(string filename)
    {
        // Only InvalidDataException is caught; an error opening the file, such as a missing file,
        // still throws to the caller.
        try
        {
            return ZipFile.OpenRead(filename);
        }
        catch (InvalidDataException)
        {
            return null;
        }
    }

    private static void Write(ZipArchive zip, string name, XElement root)
    {
        using var stream = zip.CreateEntry(name).Open();
        // The stream is closed on return, which Create mode needs before the next entry is opened.
        new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(stream);
    }

    private static XElement Read(ZipArchiveEntry entry)
    {
        using var stream = entry.Open();
        // A successful Load always has a root element, since Load throws for a document without
        // one.
        return XDocument.Load(stream).Root!;
    }

    /// <summary>
    /// Invariant culture writes 1.5 rather than 1,5 whatever the machine's locale.
    /// </summary>
    private static XElement Point(string name, dvec3 v) =>
        new(name, new XElement("X", v.x.ToString(CultureInfo.InvariantCulture)), new XElement("Y", v.y.ToString(CultureInfo.InvariantCulture)),
            new XElement("Z", v.z.ToString(CultureInfo.InvariantCulture)));

    private static dvec3 ReadPoint(XElement parent, string name)
    {
        var point = parent.Element(name);
        // A missing point or axis reads as 0, so a CameraUpVector holding only Z=1 gives (0, 0,
        // 1); text that is not a number makes Parse throw.
        double Coordinate(string axis) => double.Parse(point?.Element(axis)?.Value ?? "0", CultureInfo.InvariantCulture);
        return new dvec3(Coordinate("X"), Coordinate("Y"), Coordinate("Z"));
    }
}
