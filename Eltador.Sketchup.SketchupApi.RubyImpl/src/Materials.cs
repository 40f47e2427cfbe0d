/*
 * Wraps the host's materials collection: it reads every material by index, adds one by name, gets
 * or sets the current one, and attaches or detaches observers, each through rb_funcallv on the
 * wrapped Ruby value.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System.Linq;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
	internal class Materials : RubyInstance, IMaterials
	{
		private static readonly RubyId IdAt = (RubyId)"at";
		private static readonly RubyId IdLength = (RubyId)"length";
		private static readonly RubyId IdCurrentGet = (RubyId)"current";
		private static readonly RubyId IdCurrentSet = (RubyId)"current=";

		public Materials(RubyValue value) : base(value)
		{

		}

		/// <summary>
		/// Asks for the length once, fetches each index with "at", wraps each result and drops the
		/// nulls the wrapper returns, so the array can be shorter than the length; length 3 with
		/// one unwrappable entry gives two materials.
		/// </summary>
		public IMaterial[] GetAllMaterials()
		{
			var length = (int)RubyApi.rb_funcallv(Value, IdLength);
			var rv = new RubyValue[length];
			for (int i = 0; i < length; i++)
				rv[i] = RubyApi.rb_funcallv(Value, IdAt, i);
			var allmats = rv.Select(Entity.Create<IMaterial>);
			return allmats.Where(x => x != null).ToArray();
		}

		public IMaterial Add(string name)
		{
			return Entity.Create<IMaterial>(
				RubyApi.rb_funcallv(
					Value,
					(RubyId)"add",
					name)
				);
		}

		public void AddObserver(IMaterialsObserver observer)
		{
			var obs = MaterialsObserver.GetRubyValue(observer);
			RubyApi.rb_funcallv(Value, (RubyId)"add_observer", obs);
		}

		public void RemoveObserver(IMaterialsObserver observer)
		{
			var obs = MaterialsObserver.GetRubyValue(observer);
			RubyApi.rb_funcallv(Value, (RubyId)"remove_observer", obs);
		}

		public IMaterial Current
		{
			get
			{
				return Entity.Create<IMaterial>(
					RubyApi.rb_funcallv(
						Value,
						IdCurrentGet
					)
				);
			}
			set
			{
				// Only a Material carries a Ruby value to pass on; any other IMaterial, including
				// null, sends nil and so clears the current material.
				if (value is Material mat)
				{
					RubyApi.rb_funcallv(Value, IdCurrentSet, mat.Value);
				}
				else
				{
					RubyApi.rb_funcallv(Value, IdCurrentSet, RubyValue.Nil);
				}
			}
		}
	}
}
