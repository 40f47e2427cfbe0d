namespace Eltador.WebStandalone.Dto
{
    /// <summary>
    /// Package bytes plus the metadata needed to finish the upload. The Content array is stored by
    /// reference, so changing it after construction changes what is uploaded.
    /// </summary>
    public class UploadPackageData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadPackageData"/> class.
        /// </summary>
        /// <param name="content">The contents of the uploaded package.</param>
        /// <param name="projectName">The project name for which to store this upload</param>
        /// <param name="eltadorVersion">The eltador version on the client</param>
        public UploadPackageData(byte[] content, string projectName, string eltadorVersion)
        {
            Content = content;
            ProjectName = projectName;
            EltadorVersion = eltadorVersion;
        }

        public byte[] Content { get; }

        public string ProjectName { get; }

        public string EltadorVersion { get; }
    }
}
