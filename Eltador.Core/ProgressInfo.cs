/*
 * Holds one operation's progress for a bound view. Each setter raises PropertyChanged only when
 * the value really changes. CanCancel is derived, so it is raised by hand wherever its inputs
 * change. Completion is one-way, and Finished fires on the first Complete call only.
 */
namespace Eltador.Progress;

public partial class ProgressInfo : ObservableObject, IProgressInfo
{
    private CancellationTokenSource? _cancellationTokenSource;
    private string? _title;
    private string? _text;
    private int _value;
    /// <summary>
    /// Starts at 100, so a fresh instance reads as a percentage.
    /// </summary>
    private int _maximum = 100;
    private bool _isIndeterminate;
    private bool _isCompleted;

    public string? Title { get => _title; private set => SetProperty(ref _title, value); }
    public string? Text { get => _text; private set => SetProperty(ref _text, value); }
    public int Value { get => _value; private set => SetProperty(ref _value, value); }
    public int Maximum { get => _maximum; private set => SetProperty(ref _maximum, value); }
    public bool IsIndeterminate { get => _isIndeterminate; private set => SetProperty(ref _isIndeterminate, value); }
    public bool Completed { get => _isCompleted; private set => SetProperty(ref _isCompleted, value); }
    public bool CanCancel => _cancellationTokenSource is { IsCancellationRequested: false } && !Completed;

    public event EventHandler? Finished;

    public void SetProgress(int percent, string? title, string? text = null) => SetProgress(percent, 100, title, text);

    public void SetProgress(int value, int maximum, string? title, string? text = null)
    {
        Title = title;
        Text = text;
        // Maximum is kept at least 1 and Value is clamped into 0..Maximum. For example,
        // SetProgress(150, 0, …) gives Maximum 1 and Value 1.
        Maximum = Math.Max(1, maximum);
        Value = Math.Clamp(value, 0, Maximum);
        IsIndeterminate = false;
    }

    public void SetIndeterminate(string? title, string? text = null)
    {
        Title = title;
        Text = text;
        // Value and Maximum keep their last numbers, and a later SetProgress replaces them.
        IsIndeterminate = true;
    }

    public void SetCancellationTokenSource(CancellationTokenSource cancellationTokenSource)
    {
        _cancellationTokenSource = cancellationTokenSource;
        RaisePropertyChanged(nameof(CanCancel));
    }

    public void Cancel()
    {
        _cancellationTokenSource?.Cancel();
        RaisePropertyChanged(nameof(CanCancel));
    }

    public void Complete()
    {
        // Repeated calls return here, so Finished is raised at most once.
        if (Completed)
        {
            return;
        }
        Completed = true;
        RaisePropertyChanged(nameof(CanCancel));
        Finished?.Invoke(this, EventArgs.Empty);
    }
}
