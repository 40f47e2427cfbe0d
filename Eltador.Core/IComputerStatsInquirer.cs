/*
 * Declares queries about the machine, here the list of its video processors.
 */
namespace Eltador.SystemInformation;

public partial interface IComputerStatsInquirer
{
    IReadOnlyList<VideoProcessorInfo> GetVideoProcessorInfo();
}
