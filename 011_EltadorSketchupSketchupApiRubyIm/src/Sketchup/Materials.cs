/*
 * Wraps the material collection. It lists materials by index, adds one by name, adds or removes
 * managed observers through their Ruby counterparts, and gets or sets the current material.
 */
using System;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class Materials : RubyInstance, IMaterials
    {
        static RubyId IdAt = "at";
        static RubyId IdLength = "length";
        static RubyId IdCurrentGet = "current";
        static RubyId IdCurrentSet = "current=";

        public Materials(RubyValue value) : base(value)
        {
        }

        public IMaterial[] GetAllMaterials()
        {
            // Length is read once and each entry is fetched with at(i); a length of 0 yields an
            // empty array.
            var len = (int)Value.Funcall(IdLength);
            var values = new RubyValue[len];
    
            for (var i = 0; i < len; ++i)
                values[i] = Value.Funcall(IdAt, i);
                
            // CreateMaterial does the wrapping, so any nil entry becomes a null element rather
            // than a wrapper.
            return System.Array.ConvertAll(values, Material.CreateMaterial);
        }

        public IMaterial Add(string name)
        {
            // Returns null when Ruby's add gives back nil.
            return Material.CreateMaterial(Value.Funcall("add", name));
        }
        
        public void AddObserver(IMaterialsObserver observer)
        {
            var observerValue = MaterialsObserver.GetRubyValue(observer);
            Value.Funcall("add_observer", observerValue);
        }

        public void RemoveObserver(IMaterialsObserver observer)
        {
            var observerValue = MaterialsObserver.GetRubyValue(observer);
            Value.Funcall("remove_observer", observerValue);
        }

        public IMaterial Current
        {
            get => Material.CreateMaterial(Value.Funcall(IdCurrentGet));
            set
            {
                // Only this type's Material passes its Ruby value; null or any other IMaterial
                // implementation sets the current material to nil.
                if (value is Material mat)
                    Value.Funcall(IdCurrentSet, mat.Value);
                else
                    Value.Funcall(IdCurrentSet, RubyValue.Nil);
            }
        }
    }
}
