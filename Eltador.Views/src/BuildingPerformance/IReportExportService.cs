/*
 * Declares an asynchronous report export that receives export settings, a room detection handler,
 * progress reporting and a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

using Eltador.ViewModels.BuildingPerformance;
using Eltador.Progress;

namespace Eltador.Views.BuildingPerformance
{
    public interface IReportExportService
    {
        Task ExportAsync(
            ReportExportSettings reportExportSettings,
            RoomDetectionHandler roomDetectionHandler,
            IProgressInfo progressInfo,
            CancellationToken cancellationToken);
    }
}
