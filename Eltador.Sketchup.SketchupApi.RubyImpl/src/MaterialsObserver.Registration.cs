/*
 * The Ruby side of MaterialsObserver: a class whose methods are the callbacks above, and one Ruby
 * object of it per managed observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
	static partial class MaterialsObserver
	{
		static MaterialsObserver()
		{
			ThisClass = RubyCallbacks.DefineClass(typeof(MaterialsObserver));
		}

		internal static RubyValue GetRubyValue(IMaterialsObserver observer) => RubyCallbacks.Wrap(ThisClass, typeof(MaterialsObserver), observer);
	}
}
