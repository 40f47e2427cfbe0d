/*
 * Describes one installer the versioning service returns as JSON.
 */
namespace Eltador.Versioning.Dto
{
    public class Installer
    {
        public string? VersionString { get; set; }  
        /// <summary>
        /// InstallerCollection.GetCurrentInstaller matches this value exactly against
        /// CurrentInstaller.
        /// </summary>
        public string? InstallPath { get; set; }
        public Changelog? Changelog { get; set; }
        public string? TimeStamp { get; set; }
        public string? DownloadUrl { get; set; }
    }
}
