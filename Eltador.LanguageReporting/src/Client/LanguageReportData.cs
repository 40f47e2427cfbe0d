namespace Eltador.LanguageReporting.Client
{
    /// <summary>
    /// Represents a language report data.
    /// </summary>
    public class LanguageReportData
    {
        /// <summary>
        /// Sent as given; the shown client does no check for null or empty values.
        /// </summary>
        public string Fingerprint { get; set; }
        public string Language { get; set; }
        public string LicenseId { get; set; }
    }
}
