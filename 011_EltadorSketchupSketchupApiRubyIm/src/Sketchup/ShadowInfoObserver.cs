/*
 * Forwards the host's shadow change notifications to the managed IShadowInfoObserver behind the
 * Ruby receiver and frees that observer when the host releases it. Exceptions are turned into a
 * Ruby recovery value rather than leaving the callback.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

/// <summary>
///     Encapsulate the interaction between Ruby and C# when dealing with <see cref="IShadowInfoObserver" />.
/// </summary>
/// <remarks>
///     Mode by using the static constructor <see cref="ThisClass" />.<br />
/// </remarks>
internal static class ShadowInfoObserver {
    /// <summary>The <see cref="RubyValue" /> representation of this class which has all needed meta information.</summary>
    private static readonly RubyValue ThisClass;

    /// <summary>
    ///     Will called any time the <see cref="IShadowInfo" /> did change.
    /// </summary>
    /// <seealso cref="IShadowInfoObserver.OnShadowInfoChanged" />
    [UnmanagedCallersOnly]
    private static RubyValue OnShadowInfoChanged(RubyValue self, RubyValue shadowInfo, RubyValue type) {
        try {
            Allocator<IShadowInfoObserver>.Get(self)
                .OnShadowInfoChanged(new ShadowInfo(shadowInfo), (ShadowInfoChangeType)(int)type);
            return RubyValue.Nil;
        }
        catch (Exception e) {
            return RubyApi.RecoverFromException(e);
        }
    }

    [UnmanagedCallersOnly]
    internal static void FreeObserver(nint ptr) {
        // Releases the managed observer that is stored under the pointer the host frees.
        Allocator<IShadowInfoObserver>.Free(ptr);
    }
}
