/*
 * Drives the shared host through Ruby to check the document events. A new model closes the
 * previous document, opens an untitled one and makes it active, in that order, and saving raises
 * one rename carrying the new name and path. The test is in the "Host" collection, so it never
 * runs in parallel with the other tests on that host.
 */
using Eltador.Cad.Documents;

namespace Eltador.Sketchup.Plugin.Tests;

[Collection("Host")]
public class DocumentTests
{
    [Fact]
    public void A_new_model_closes_the_document_and_opens_the_active_one_and_saving_renames_it()
    {
        var documents = PluginHost.Plugin.Cad.Documents;
        var events = new List<string>();
        EventHandler<DocumentOpenedEventArgs> opened = (_, e) => events.Add($"opened {e.Document.Name}");
        EventHandler<DocumentClosedEventArgs> closed = (_, e) => events.Add($"closed {e.Document.IsClosed}");
        EventHandler<ActiveDocumentChangedEventArgs> active = (_, e) => events.Add($"active {e.ActiveDocument?.Name}");
        EventHandler<DocumentRenamedEventArgs> renamed = (_, e) => events.Add($"renamed {e.Document.Name} {e.Document.Filepath}");
        documents.DocumentOpened += opened;
        documents.DocumentClosed += closed;
        documents.ActiveDocumentChanged += active;
        documents.DocumentRenamed += renamed;
        try
        {
            var previous = documents.ActiveDocument;
            PluginHost.Eval("Sketchup.file_new");
            var untitled = Eltador.Localization.Miscellaneous.Untitled_Name;
            // The closed document already reports IsClosed when its event is raised.
            Assert.Equal(["closed True", $"opened {untitled}", $"active {untitled}"], events);
            Assert.NotSame(previous, documents.ActiveDocument);
            Assert.Equal([documents.ActiveDocument], documents.GetAllDocuments());

            events.Clear();
            var path = Path.Combine(Path.GetTempPath(), "house.skp");
            // JSON serialization yields a quoted, escaped string literal that the Ruby code can
            // take as the path.
            PluginHost.Eval($"Sketchup.active_model.save({System.Text.Json.JsonSerializer.Serialize(path)})");
            // The renamed name is the file name without .skp.
            Assert.Equal([$"renamed house {path}"], events);
        }
        finally
        {
            documents.DocumentOpened -= opened;
            documents.DocumentClosed -= closed;
            documents.ActiveDocumentChanged -= active;
            documents.DocumentRenamed -= renamed;
        }
    }
}
