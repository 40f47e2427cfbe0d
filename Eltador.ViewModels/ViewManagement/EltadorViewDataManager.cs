/*
 * Stores each host view's renderer data as JSON in its document's embedded data, under an
 * identifier derived from the view's name. A view with no stored entry, or one in a closed
 * document, reads as default data. Writing default data deletes the entry instead of storing it. A
 * count of open editing scopes tells other code that edits are under way.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.Views;
using Eltador.EltadorSettings;
using Eltador.ViewModels.EltadorViews;

namespace Eltador.ViewModels.ViewManagement;

public class EltadorViewDataManager(ICadEmbeddedData embeddedData) : IEltadorViewDataManager
{
    private const string DataScope = "EltadorViews";
    /// <summary>
    /// Scopes opened by BeginEditingOperation and not yet disposed; changed only through
    /// Interlocked.
    /// </summary>
    private int _editingOperations;

    public bool IsEditingOperationInProgress => Volatile.Read(ref _editingOperations) > 0;

    public EltadorViewData GetViewData(ICadView view)
    {
        // A closed document is not read; missing or unreadable JSON also falls back to default
        // data for the name.
        var stored = view.Document.IsClosed ? null : embeddedData.EltadorViews.GetStoredData(view.Document, Identifier(view.Name));
        return stored is null
            ? new EltadorViewData(view.Name)
            : JsonSerializer.Deserialize<EltadorViewData>(stored.Data) ?? new EltadorViewData(view.Name);
    }

    public Task SetViewDataAsync(ICadView view, EltadorViewData data)
    {
        // The identifier is the MD5 hash of the name's UTF-8 bytes, used as a Guid. The same name
        // always finds the same entry, and a renamed view no longer finds its old one.
        var identifier = Identifier(view.Name);
        // Records compare by value, so data equal to a fresh default for this name deletes the
        // entry. Stored JSON always carries the view's current name.
        CadEmbeddedDataOperation operation = data == new EltadorViewData(view.Name)
            ? new DeleteEmbeddedDataOperation(identifier)
            : new SetEmbeddedDataOperation(new DataObject(identifier, JsonSerializer.Serialize(data with { ViewName = view.Name })));
        return embeddedData.EltadorViews.ExecuteOperationsAsync(view.Document, [operation]);
    }

    public bool TryGetLinkedSettingsPresetSource(ICadView view, out PresetSettingsSource presetSource)
    {
        presetSource = GetViewData(view).VisualPreset!;
        return presetSource is not null;
    }

    public IDisposable BeginEditingOperation()
    {
        Interlocked.Increment(ref _editingOperations);
        return new Scope(this);
    }

    /// <summary>A view's data is found by its name, which is unique within a document.</summary>
    private static DataObjectIdentifier Identifier(string viewName) =>
        new(new Guid(MD5.HashData(Encoding.UTF8.GetBytes(viewName))), DataScope);

    private sealed class Scope(EltadorViewDataManager owner) : IDisposable
    {
        private int _disposed;

        public void Dispose()
        {
            // Exchange lets only the first Dispose decrement, so disposing a scope twice cannot
            // push the count below the scopes still open.
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                Interlocked.Decrement(ref owner._editingOperations);
            }
        }
    }
}
