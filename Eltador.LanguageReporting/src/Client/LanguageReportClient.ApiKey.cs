namespace Eltador.LanguageReporting.Client
{
    public partial class LanguageReportClient
    {
        /// <summary>
        /// Read on every request, so a change of endpoint type also switches the key.
        /// </summary>
        private string ApiKey => LanguageReportingWebServiceOptions.ApiKeys[_endpoints.CurrentEndpointType];
    }
}
