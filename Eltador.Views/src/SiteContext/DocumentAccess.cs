/*
 * Holds callers back until a CAD document is open and accessible. It asks the user, on the UI
 * thread, to make the document accessible, and it cancels once the document closes or the user
 * declines.
 */
using Avalonia.Threading;
using Eltador.Cad.Documents;
using Eltador.ViewModels.SiteContext;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.Views.SiteContext;

public sealed class DocumentAccess : IDocumentAccess
{
    public ICadDocument Document { get; }

    public DocumentAccess(ICadDocument document, Func<Task<bool>> makeAccessiblePrompt, Action? documentClosedCallback = null)
    {
        Document = document ?? throw new ArgumentNullException(nameof(document));
        _makeAccessiblePrompt = makeAccessiblePrompt ?? throw new ArgumentNullException(nameof(makeAccessiblePrompt));
        _documentClosedCallback = documentClosedCallback;
    }

    public async Task WaitForAccessibilityAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        // The loop checks the state again after every prompt, because a true answer does not by
        // itself make the document accessible. Closing is checked first, so a closed document
        // never brings up a prompt.
        while (!Document.IsAccessible || Document.IsClosed)
        {
            if (Document.IsClosed)
            {
                _documentClosedCallback?.Invoke();
                throw new OperationCanceledException();
            }
            else if (!await Dispatcher.UIThread.InvokeAsync(MakeDocumentAccessiblePromptAsync))
            {
                throw new OperationCanceledException();
            }
            cancellationToken.ThrowIfCancellationRequested();
        }
    }

    private Task<bool> MakeDocumentAccessiblePromptAsync()
    {
        // While an earlier prompt is still running, each caller awaits that same task instead of
        // opening a second prompt. Only a finished or absent task starts a new one.
        if (_makeAccessiblePromptTask?.IsCompleted == false)
        {
            return _makeAccessiblePromptTask;
        }

        _makeAccessiblePromptTask = _makeAccessiblePrompt();
        return _makeAccessiblePromptTask;
    }

    private readonly Func<Task<bool>> _makeAccessiblePrompt;
    private readonly Action? _documentClosedCallback;
    private Task<bool>? _makeAccessiblePromptTask;
}
