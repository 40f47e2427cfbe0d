/*
 * Checks attribute dictionaries on a component instance and on the model, each test running inside
 * Host.Run with a model. Values written by key read back with their keys in insertion order.
 * Deleting a key returns its old value. A dictionary, and the instance's collection of them, stays
 * absent until one is created.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Tests;

public class AttributeTests
{
    [Fact]
    public void DictionariesAreWrittenAndReadBackOnEntitiesAndTheModel() => Host.Run((_, model) =>
    {
        var definition = model.CreateDefinition("Light");
        var instance = model.Entities.AddInstance(definition, dmat4.Identity);

        var dictionary = instance.AttributeDictionary("Eltador", create: true);
        dictionary["type"] = "spot";
        dictionary["power"] = "100";
        model.AttributeDictionary("Document", create: true)["version"] = "2";

        var read = instance.AttributeDictionaries.Single();
        Assert.Equal("Eltador", read.Name);
        Assert.Equal(["type", "power"], read.GetKeys());
        Assert.Equal("spot", instance.AttributeDictionaries["Eltador"]!["type"]);
        Assert.Equal("spot", read.DeleteKey("type"));
        Assert.Null(read["type"]);
        Assert.Equal("2", model.AttributeDictionaries.Single()["version"]);
    });

    [Fact]
    public void AMissingDictionaryIsNullUnlessCreated() => Host.Run((_, model) =>
    {
        var instance = model.Entities.AddInstance(model.CreateDefinition("Empty"), dmat4.Identity);

        // Before any dictionary exists the collection itself is null; after one is created,
        // looking up another name still gives null.
        Assert.Null(instance.AttributeDictionaries);
        Assert.Null(instance.AttributeDictionary("Eltador"));
        Assert.NotNull(instance.AttributeDictionary("Eltador", create: true));
        Assert.Null(instance.AttributeDictionaries["Other"]);
    });
}
