/*
 * Wraps one Ruby attribute dictionary. Its name, values, keys and deletion are forwarded to the
 * matching Ruby calls. ToString appends the key-value pairs to the base entity text.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System.Linq;
using System.Text;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

class AttributeDictionary : Entity, IAttributeDictionary
{
    internal AttributeDictionary(RubyValue value) : base(value)
    {
    }

    public string Name => (string)RubyApi.rb_funcallv(Value, "name");

    public string this[string key] { get => (string)RubyApi.rb_funcallv(Value, "[]", key); set => RubyApi.rb_funcallv(Value, "[]=", key, value); }

    public string[] GetKeys()
    {
        // Ruby returns an array. Each element is converted to a managed string, and the key order
        // is kept.
        var keys = (RubyValue[])RubyApi.rb_funcallv(Value, "keys");
        var managedKeys = new string[keys.Length];
        for (int i = 0; i < keys.Length; i++)
        {
            managedKeys[i] = (string)keys[i];
        }
        return managedKeys;
    }

    public string DeleteKey(string key)
    {
        // The value returned by delete_key is converted to a string and passed back unchanged.
        return (string)RubyApi.rb_funcallv(Value, "delete_key", key);
    }

    public override string ToString()
    {
        // For example, with a base text of "<Dict>" and entries a=1 and b=2, the result is "<Dict
        // {a = 1, b = 2}>". With no entries it is "<Dict {}>".
        var items = (RubyValue[])RubyApi.rb_funcallv(Value, "to_a");
        var stringBuilder = new StringBuilder();
        stringBuilder.Append(base.ToString());
        stringBuilder.Remove(stringBuilder.Length - 1, 1); // base ends in ">", we need to remove that
        stringBuilder.Append(" {");
        var dicString = string.Join(", ", items.Select(entry =>
        {
            // Each to_a entry is a two-element Ruby array holding a key and a value.
            var keyvalue = (RubyValue[])entry;
            return $"{keyvalue[0]} = {keyvalue[1]}";
        }));
        stringBuilder.Append(dicString);
        stringBuilder.Append("}>");

        return stringBuilder.ToString();
    }
}
