/*
 * Dialog that resolves its survey view model from the application container, binds it as data
 * context, and closes itself when the view model raises SurveyActionCompleted.
 */
using Autofac;

using Avalonia;

using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Feedback;

namespace Eltador.Views.Feedback;

public partial class TrialSurveyWindow : DialogWindow
{
    public static bool ShownDuringThisSession
    {
        get;
        set;
    }

    public TrialSurveyWindow()
    {
        var viewModel = AvaloniaContext.Current.Resolve<TrialSurveyViewModel>();
        DataContext = viewModel;
        InitializeComponent();

        viewModel.SurveyActionCompleted += Close;
    }
}
