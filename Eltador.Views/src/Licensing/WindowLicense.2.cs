/*
 * Keeps a factory that creates licence overlay controls for the window licence.
 */
using System;

namespace Eltador.Views.Licensing;

public abstract partial class WindowLicense
{
    private readonly Func<LicenseOverlayControl> _overlayControlFactory;
}
