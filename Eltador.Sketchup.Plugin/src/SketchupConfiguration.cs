/*
 * Fixed capability answers for the SketchUp host: no RPC, no BIM and no host input during export,
 * but material persistent ids are supported.
 */
using Eltador.Cad;
using Eltador.Localization;

namespace Eltador.Sketchup.Plugin;

public class SketchupConfiguration : ICadConfiguration
{
    public bool HasRpcSupport => false;

    public bool IsBimSupported => false;

    public string NameForViews => SketchUp.View_Name;

    public bool AllowCadInputDuringExport => false;

    public bool AreMaterialPersistentIdsSupported
    {
        get => true;
    }
}
