/*
 * Wraps one host model as a document. It keeps the model's unique id from construction and a name
 * and path that Update refreshes.
 */
using Eltador.Cad.Documents;
using Eltador.Localization;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Documents;

public class SketchupDocument : ICadDocument
{
    public SketchupDocument(IModel model)
    {
        Model = model;
        UniqueId = model.UniqueId;
    }

    public IModel Model { get; }
    public long UniqueId { get; }

    public string? Name { get; private set; }
    public string? Filepath { get; private set; }
    public bool SupportsEmbeddedData => true;
    public bool IsAccessible => true;
    public bool IsClosed { get; private set; }

    public void Close() => IsClosed = true;

    public void Update(IModel model)
    {
        // A model with no title gets the localized untitled name and no path.
        if (string.IsNullOrEmpty(model.Title))
        {
            Name = Miscellaneous.Untitled_Name;
            Filepath = null;
        }
        else
        {
            Name = model.Title;
            Filepath = model.Path;
        }
    }

    public void VerifyAccess()
    {
        // Throws once Close has been called or the host has invalidated the model.
        if (IsClosed || !Model.IsValid) throw new DocumentClosedException(this);
    }
}
