namespace Eltador.SystemInformation;

/// <summary>
/// The graphics cards the operating system lists. Only Windows keeps their driver dates (in its
/// management service, which this build does not reach): elsewhere there are none.
/// </summary>
public partial class ComputerStatsInquirer : IComputerStatsInquirer
{
    public IReadOnlyList<VideoProcessorInfo> GetVideoProcessorInfo() => [];
}
