namespace Eltador.EltadorSettings;

public static partial class Setting
{
    // Cloud collaboration: the size the export dialog was last closed at (its markup's minimum at first).
    public record CloudCollaborationExportDialogWidth(double Value = 362);
    public record CloudCollaborationExportDialogHeight(double Value = 600);
}
