/*
 * Describes one row of the failed-migration list: a project name, creation time, upload kind and a
 * localized label for that kind, all fixed at construction. The constructor is private, so rows
 * come from the static factories, each of which pairs a kind with its label.
 */
using System.Globalization;
using Eltador.Localization;

namespace Eltador.ViewModels.Uploads;

/// <summary>A row of the failed-migration list: the project, when the upload was made and its kind.</summary>
public sealed class FailedUploadMigrationViewModel
{
    public enum UploadType
    {
        Panorama,
        CloudPanorama,
        Standalone,
        Gallery,
    }

    /// <summary>
    /// TypeName arrives already localized; the factories choose it, so it always matches the kind
    /// they pass.
    /// </summary>
    private FailedUploadMigrationViewModel(string projectName, DateTime timeOfCreation, UploadType type, string typeName)
    {
        ProjectName = projectName;
        CreatedAt = timeOfCreation;
        Type = type;
        TypeName = typeName;
    }

    public string ProjectName { get; }

    /// <summary>
    /// Kept as given; ToLocalTime in TimeOfCreation treats an Unspecified kind as UTC.
    /// </summary>
    public DateTime CreatedAt { get; }

    /// <summary>The creation time as the list shows it, in the current culture.</summary>
    public string TimeOfCreation => CreatedAt.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);

    public UploadType Type { get; }

    public string TypeName { get; }

    /// <summary>
    /// Both stereo and mono panoramas get the Panorama kind; isStereo only changes the label.
    /// </summary>
    public static FailedUploadMigrationViewModel Panorama(string projectName, DateTime timeOfCreation, bool isStereo) =>
        new(projectName, timeOfCreation, UploadType.Panorama,
            isStereo ? Localization.Panorama.Type_Stereo_Name : Localization.Panorama.Type_Mono_Name);

    public static FailedUploadMigrationViewModel Standalone(string projectName, DateTime timeOfCreation) =>
        new(projectName, timeOfCreation, UploadType.Standalone, Localization.WebStandalone.Type_Name);

    /// <summary>
    /// The gallery label is read from the Panorama resources, not a gallery set.
    /// </summary>
    public static FailedUploadMigrationViewModel Gallery(string projectName, DateTime timeOfCreation) =>
        new(projectName, timeOfCreation, UploadType.Gallery, Localization.Panorama.Gallery_Type_Name);
}
