/*
 * Shows a one-time customer satisfaction survey prompt, but only up to a fixed cutoff time, only
 * while the project setting allows it and only for a commercial license. ShowSurveyIfApplicable
 * checks these conditions and queues the dialog on the dispatcher without waiting for it. The
 * dialog method then opens one of two survey targets through the shell, depending on the button
 * pressed. Afterwards it clears and saves the setting, so the prompt never comes back.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Media;
using Eltador.AvaloniaTheme;
using Eltador.License;
using Eltador.Localization;
using Eltador.Time;
using Eltador.ViewModels;
using DialogResult = Eltador.AvaloniaTheme.DialogResult;

namespace Eltador.Views.Feedback
{
    public class CustomerSatisfactionSurveyProvider : ICustomerSatisfactionSurveyProvider
    {
        /// <summary>
        /// This has no DateTimeKind, so it is compared with UtcNow by ticks alone; the check below
        /// passes up to and including midnight at the start of this day.
        /// </summary>
        private static readonly DateTime SurveyEndDate = new DateTime(year: 2026, month: 02, day: 24);

        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IProjectSettings _projectSettings;
        private readonly ILicenseLogic _licenseLogic;
        private readonly ShellExecutor _shellExecutor;
        private readonly IDispatcher _dispatcher;
        private readonly ILogger _logger;

        public CustomerSatisfactionSurveyProvider(IDateTimeProvider dateTimeProvider, IProjectSettings projectSettings,
                                                  ILicenseLogic licenseLogic, ShellExecutor shellExecutor,
                                                  IDispatcher dispatcher, ILogger logger)
        {
            _dateTimeProvider = dateTimeProvider;
            _projectSettings = projectSettings;
            _licenseLogic = licenseLogic;
            _shellExecutor = shellExecutor;
            _dispatcher = dispatcher;
            _logger = logger;
        }

        public void ShowSurveyIfApplicable(EltadorWindow window)
        {
            try
            {
                // The cheap date test comes first, so the settings and license lookups are skipped
                // once the cutoff has passed.
                if (_dateTimeProvider.UtcNow <= SurveyEndDate && _projectSettings.ShowCustomerSatisfactionSurvey && _licenseLogic.IsCommercial)
                {
                    // The returned task is not awaited, so only failures in the checks or in
                    // queueing reach the catch below; the dialog runs later on the dispatcher.
                    _dispatcher.InvokeAsync(() => ShowSurveyMessageBoxAsync(window));
                }
            }
            catch (Exception e)
            {
                _logger.LogException(e);
            }
        }

        private async Task ShowSurveyMessageBoxAsync(EltadorWindow owner)
        {
            var buttonPanel = MessageBox.GetStyledButtonPanel();
            // Right-to-left flow reverses the order in which the panel lays out its buttons.
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonPanel.MinWidth = 540;
            
            var dialogResult = await MessageBox.ShowAsync(
                owner,
                Eltador.Localization.Feedback.CustomerSatisfactionSurvey_Title,
                Eltador.Localization.Feedback.CustomerSatisfactionSurvey_Body,
                footerBuilder => footerBuilder
                                 .WithPanel(buttonPanel)
                                 .WithOrdinaryButton(
                                     Eltador.Localization.Feedback.CustomerSatisfactionSurvey_Premium_Button_Text,
                                     leftSide: true,
                                     isCancel: false,
                                     DialogResult.Ok)
                                 .WithOrdinaryButton(
                                     Eltador.Localization.Feedback.CustomerSatisfactionSurvey_Solo_Button_Text,
                                     leftSide: true,
                                     isCancel: false,
                                     DialogResult.Yes));

            // Yes comes from the Solo button and Ok from the Premium button; any other result,
            // such as closing the dialog, opens nothing.
            switch (dialogResult)
            {
                case DialogResult.Yes:
                    _shellExecutor.Execute(ExternalLinks.SoloCustomerSatisfactionSurvey);
                    break;
                case DialogResult.Ok:
                    _shellExecutor.Execute(ExternalLinks.PremiumCustomerSatisfactionSurvey);
                    break;
            }

            // Don't show the message box again afterwards, even if the user has dismissed it
            _projectSettings.ShowCustomerSatisfactionSurvey = false;
            // Persisting the setting here keeps the cleared flag after a restart, not just for the
            // rest of this run.
            _projectSettings.Save();
        }
    }
}
