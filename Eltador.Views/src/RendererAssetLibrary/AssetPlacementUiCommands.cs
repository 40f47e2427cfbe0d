/*
 * Saves or throws away the scene's pending asset changes from the asset placement UI. SaveAsync
 * links a Progress<int> to a ProgressInfo shown in the renderer overlay and then applies the
 * pending changes. It marks that progress complete even if applying throws. Any per-operation
 * failures it gets back are logged one by one and reported to the user in a single error box.
 * DiscardAsync asks for confirmation first and drops the changes only on Ok. Both methods use the
 * owner window to parent their message boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.Progress;
using Eltador.ViewModels;
using Eltador.ViewModels.Assets;


namespace Eltador.Views.RendererAssetLibrary
{
    public class AssetPlacementUiCommands
    {
        private readonly EltadorScene _scene;
        private readonly IRendererProgressOverlay _progressOverlay;
        private readonly ILogger _logger;

        public AssetPlacementUiCommands(EltadorScene scene, IRendererProgressOverlay progressOverlay, ILogger logger)
        {
            _scene = scene;
            _progressOverlay = progressOverlay;
            _logger = logger;
        }

        public async Task SaveAsync(EltadorWindow owner)
        {
            var progress = new Progress<int>();
            var progressInfo = new ProgressInfo();
            // The pending-change count is read before ApplyChangesAsync runs, and it is passed as
            // the total that reported progress is measured against.
            ProgressInfoLinker.LinkProgressAndPercentageProgressInfo(
                progress, progressInfo, _scene.Assets.PendingChanges.Count,
                Eltador.Localization.Assets.Placement_ApplyingChanges_Title, null);
            
            _progressOverlay.ShowProgress(progressInfo);
            IList<(IAssetOperation, Exception)> errors;
            try
            {
                errors = await _scene.Assets.ApplyChangesAsync(progress);
            }
            finally
            {
                // Completing in finally closes out the overlay's progress even when
                // ApplyChangesAsync throws; in that case the exception propagates and the error
                // check below never runs.
                progressInfo.Complete();
            }
            // Failures come back as (operation, exception) pairs rather than being thrown; each is
            // logged with its operation type and item description, but the user sees only one
            // generic message box however many failed.
            if (errors.Any())
            {
                foreach (var (pendingChangeError, exception) in errors)
                    _logger.LogError($"Asset operation of type {pendingChangeError.GetType().Name} on '{pendingChangeError.Item.LogDescription}' failed due to: {exception}");
                await MessageBox.ShowAsync(owner, Eltador.Localization.Assets.Placement_ApplyFailed_Title, Eltador.Localization.Assets.Placement_ApplyFailed_Body, (w) => w.WithOkButton(), MessageBox.ErrorIcon);
            }
        }

        public async Task DiscardAsync(EltadorWindow owner)
        {
            var dialogResult = await MessageBox.ShowAsync(
                owner,
                Eltador.Localization.Assets.Placement_DiscardPrompt_Title,
                Eltador.Localization.Assets.Placement_DiscardPrompt_Body,
                (w) => w.WithOkButton(Eltador.Localization.Assets.Placement_Discard_Button).WithCancelButton(),
                MessageBox.QuestionIcon);
            // Any result other than Ok leaves the pending changes untouched.
            if (dialogResult == DialogResult.Ok)
                _scene.Assets.DiscardChanges();
        }
    }
}
