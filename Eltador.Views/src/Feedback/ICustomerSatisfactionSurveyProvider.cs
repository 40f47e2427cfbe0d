/*
 * Shows a customer satisfaction survey over a window when applicable.
 */
using Eltador.AvaloniaTheme;

namespace Eltador.Views.Feedback
{
    public interface ICustomerSatisfactionSurveyProvider
    {
        void ShowSurveyIfApplicable(EltadorWindow window);
    }
}
