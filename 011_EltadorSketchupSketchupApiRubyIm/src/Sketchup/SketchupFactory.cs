/*
 * Creates new host InputPoint and Camera objects from class references that are looked up once in
 * the static constructor, and wraps them in managed types.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

/// <inheritdoc cref="ISketchupFactory" />
public class SketchupFactory : ISketchupFactory {
    private static readonly RubyValue InputPointClass;
    private static readonly RubyValue CameraClass;

    static SketchupFactory() {
        InputPointClass = RubyApi.rb_const_get(Sketchup.SketchupModule, "InputPoint");
        CameraClass = RubyApi.rb_const_get(Sketchup.SketchupModule, "Camera");
    }

    /// <inheritdoc />
    public IInputPoint CreateInputPoint() {
        return new InputPoint(RubyApi.rb_funcallv(InputPointClass, "new"));
    }

    /// <inheritdoc />
    public ICamera CreateCamera() {
        // The camera is built through rb_class_new_instance with no arguments, whereas the input
        // point calls new, so both start with the host's defaults.
        return new Camera(RubyApi.rb_class_new_instance(ReadOnlySpan<RubyValue>.Empty, CameraClass));
    }
}
