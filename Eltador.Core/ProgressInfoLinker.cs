namespace Eltador.Progress;

/// <summary>Shows the reports of a progress (done steps of a known count) in a progress info as percentages.</summary>
public static partial class ProgressInfoLinker
{
    public static void LinkProgressAndPercentageProgressInfo(Progress<int> progress, IProgressInfo progressInfo, int count, string? title, string? text)
    {
        progressInfo.SetProgress(0, title, text);
        progress.ProgressChanged += (_, done) =>
            progressInfo.SetProgress(count <= 0 ? 100 : (int)Math.Round(100.0 * Math.Clamp(done, 0, count) / count), title, text);
    }
}
