/*
 * Reads and writes string values by key on one Ruby attribute dictionary, lists and deletes keys,
 * and formats its contents for debugging.
 */
using System.Text;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

class AttributeDictionary : Entity, IAttributeDictionary
{
    public AttributeDictionary(RubyValue value) : base(value)
    {
    }

    #region Properties

    public string Name => (string)RubyApi.rb_funcallv(Value, "name");

    public string this[string key]
    {
        // The stored value is cast to string, so the key must hold a string.
        get => (string)RubyApi.rb_funcallv(Value, "[]", (RubyValue)key);
        set => RubyApi.rb_funcallv(Value, "[]=", (RubyValue)key, (RubyValue)value);
    }

    #endregion
    public string[] GetKeys()
    {
        // Each Ruby key is converted to string, keeping Ruby's order.
        RubyValue[] keys = (RubyValue[])RubyApi.rb_funcallv(Value, "keys");
        string[] keyList = new string[keys.Length];
        for (int i = 0; i < keys.Length; i++)
        {
            keyList[i] = (string) keys[i];
        }

        return keyList;
    }

    public string DeleteKey(string key)
    {
        return (string)RubyApi.rb_funcallv(Value, "delete_key", (RubyValue)key);
    }
    
    public override string ToString()
    {
        // Each element of to_a is a two-item array of key and value.
        var keys = (RubyValue[])RubyApi.rb_funcallv(Value, "to_a");
       
           
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(base.ToString());
        // Assumes the base text ends in one closing character, dropped so the pairs fit inside,
        // e.g. "<X>" plus pairs a→1, b→2 gives "<X {a = 1, b = 2}>"; an empty dictionary gives "<X
        // {}>".
        stringBuilder.Remove(stringBuilder.Length - 1, 1); // remove closing >
        stringBuilder.Append(" {");

        var result = string.Join(", ", keys.Select(entry =>
        {
            var values = (RubyValue[])entry;
            // Key and value are formatted through RubyValue's own string conversion.
            return $"{values[0]} = {values[1]}";
        }));
        stringBuilder.Append(result);
        stringBuilder.Append("}>");
        return stringBuilder.ToString();
    }
}
