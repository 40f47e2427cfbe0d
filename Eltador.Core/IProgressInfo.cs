using System.ComponentModel;

namespace Eltador.Progress;

/// <summary>The progress of one operation, as a progress host shows it (title, text, value, cancel).</summary>
public partial interface IProgressInfo : INotifyPropertyChanged
{
    string? Title { get; }
    string? Text { get; }
    int Value { get; }
    int Maximum { get; }
    bool IsIndeterminate { get; }
    bool Completed { get; }
    bool CanCancel { get; }

    event EventHandler? Finished;

    void SetProgress(int percent, string? title, string? text = null);
    void SetProgress(int value, int maximum, string? title, string? text = null);
    void SetIndeterminate(string? title, string? text = null);
    void SetCancellationTokenSource(CancellationTokenSource cancellationTokenSource);
    void Cancel();
    void Complete();
}
