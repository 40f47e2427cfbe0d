/*
 * Parses the technical version up to its first '-', so "2.1.0-beta" gives 2.1.0. Version.Parse
 * throws when that part is not a valid version.
 */
namespace Eltador.Versioning.Adapter;

public partial class VersionReader
{
    public Version ProductVersion => Version.Parse(ReadTechnicalVersion().Split('-')[0]);
}
