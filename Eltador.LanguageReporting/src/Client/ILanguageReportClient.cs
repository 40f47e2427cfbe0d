using System.Threading;
using System.Threading.Tasks;

namespace Eltador.LanguageReporting.Client
{
    /// <summary>
    /// Represents an interface we can implement in our language report client.
    /// </summary>
    public interface ILanguageReportClient
    {
        /// <summary>
        /// Completes once the post is done. The token is only passed on to the post, not to
        /// building the content.
        /// </summary>
        Task SendReportAsync(LanguageReportData report, CancellationToken cancellationToken = default);
    }
}
