namespace Eltador.Versioning.Dto
{
    public class InstallerCollection
    {
        public Installer[]?  Installers { get; set; }
        public string? CurrentInstaller { get; set; }

        /// <summary>
        /// Picks the installer whose InstallPath equals CurrentInstaller, returning null when none
        /// matches.
        /// </summary>
        public Installer? GetCurrentInstaller()
        {
            // A null Installers list yields null; the first match wins if paths
            // repeat.
            return Installers?.FirstOrDefault(data => data.InstallPath == CurrentInstaller);
        }

    }
}
