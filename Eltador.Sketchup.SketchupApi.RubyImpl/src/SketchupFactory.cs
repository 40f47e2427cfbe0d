/*
 * Creates new host input points and cameras. The class objects are looked up once in the static
 * constructor, which reads Sketchup.SketchupModule and so runs Sketchup's static constructor
 * first.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

public class SketchupFactory : ISketchupFactory
{
    private static readonly RubyValue InputPointClass;
    private static readonly RubyValue CameraClass;

    static SketchupFactory() {
        InputPointClass = RubyApi.rb_const_get(Sketchup.SketchupModule, "InputPoint");
        CameraClass = RubyApi.rb_const_get(Sketchup.SketchupModule, "Camera");
    }
    
    public IInputPoint CreateInputPoint() => new InputPoint(Kept(RubyApi.rb_funcallv(InputPointClass, "new")));

    public ICamera CreateCamera() => new Camera(Kept(RubyApi.rb_class_new_instance([], CameraClass)));

    // Only the managed wrapper holds the new object, which Ruby's GC does not see: keep it.
    private static RubyValue Kept(RubyValue value)
    {
        RubyApi.rb_gc_register_mark_object(value);
        return value;
    }
}
