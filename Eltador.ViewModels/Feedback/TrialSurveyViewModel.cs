using System.Globalization;
using System.Windows.Input;
using Eltador.Execution;
using Eltador.Time;

namespace Eltador.ViewModels.Feedback;

/// <summary>
/// The trial survey dialog: "take the survey" opens the survey link and ends the offer; closing
/// either puts the next offer off by the days chosen in <see cref="Remind"/> or, with none chosen,
/// ends the offer.
/// </summary>
public class TrialSurveyViewModel : ObservableObject
{
    private readonly IProcessProvider _processProvider;
    private readonly IProjectSettings _projectSettings;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly string _surveyLink;
    private string? _remind;

    public TrialSurveyViewModel(IProcessProvider processProvider, IProjectSettings projectSettings,
                                IDateTimeProvider dateTimeProvider, string surveyLink)
    {
        _processProvider = processProvider;
        _projectSettings = projectSettings;
        _dateTimeProvider = dateTimeProvider;
        _surveyLink = surveyLink;
        TakeTheSurveyCommand = new RelayCommand(TakeTheSurvey);
        CloseCommand = new RelayCommand(Close);
    }

    /// <summary>Raised once the user has answered; the dialog closes on it.</summary>
    public event Action? SurveyActionCompleted;

    public ICommand TakeTheSurveyCommand { get; }

    public ICommand CloseCommand { get; }

    /// <summary>The days until the next offer, as text; null or empty for never.</summary>
    public string? Remind
    {
        get => _remind;
        set => SetProperty(ref _remind, value);
    }

    private void TakeTheSurvey()
    {
        _processProvider.Start(new System.Diagnostics.ProcessStartInfo(_surveyLink) { UseShellExecute = true });
        _projectSettings.TrialSurveyReminderDate = null;
        _projectSettings.ShowTrialSurvey = false;
        Complete();
    }

    private void Close()
    {
        if (int.TryParse(Remind, NumberStyles.Integer, CultureInfo.InvariantCulture, out var days))
        {
            _projectSettings.TrialSurveyReminderDate = _dateTimeProvider.UtcNow.AddDays(days);
        }
        else
        {
            _projectSettings.TrialSurveyReminderDate = null;
            _projectSettings.ShowTrialSurvey = false;
        }
        Complete();
    }

    private void Complete()
    {
        _projectSettings.Save();
        SurveyActionCompleted?.Invoke();
    }
}
