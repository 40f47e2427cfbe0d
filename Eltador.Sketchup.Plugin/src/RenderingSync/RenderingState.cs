/*
 * Defines the immutable snapshot of a rendering session, and the event arguments that carry a
 * before and after pair of snapshots when it changes. Properties are init-only, so a new state is
 * built with a with-expression rather than by mutation.
 */
using System;
using Eltador.Cad.Documents;
using Eltador.Cad.RenderingSync;

namespace Eltador.Sketchup.Plugin.RenderingSync;

/// <summary>
///     Immutable object representing the state of the rendering session.
///     This is the central state of the rendering engine and must only be modified inside
///     <see cref="CurrentRenderingStateProvider.SetState" />.
/// </summary>
public sealed record RenderingState
{
    public ExportTarget ExportTarget { get; init; }
    /// <summary>
    /// Derived rather than stored: the session counts as running whenever the export target is
    /// anything other than None.
    /// </summary>
    public bool IsRunning => ExportTarget != ExportTarget.None;
    public bool IsCameraSyncEnabled { get; init; }
    /// <summary>
    /// Defaults to true, so until it is set false, live updates depend only on whether they are
    /// possible or enforced.
    /// </summary>
    public bool AreLiveUpdatesRequested { get; init; } = true;
    public bool AreLiveUpdatesPossible { get; init; }
    public bool AreLiveUpdatesEnforced { get; init; }
    /// <summary>
    /// Enforcement overrides everything; otherwise both flags must hold. Example: Possible false,
    /// Requested true, Enforced false gives false; setting Enforced true gives true.
    /// </summary>
    public bool AreLiveUpdatesEnabled => AreLiveUpdatesEnforced || (AreLiveUpdatesPossible && AreLiveUpdatesRequested);

    /// <summary>
    ///     The document being exported to. In standalone-Eltador mode, this is the actively open Sketchup document. In
    ///     viewport-rendering mode, this is an internally managed temporary document. Depending on export direction, this
    ///     is the source or target of the sync.
    /// </summary>
    public ICadDocument? RenderedDocument { get; init; }

    /// <summary>
    ///     Live viewport currently used for rendering, if any.
    /// </summary>
    public ILiveViewport? LiveViewport { get; init; }

    /// <summary>
    ///     Reference to the ongoing rendering session for importing rendered images back to Sketchup, if any.
    /// </summary>
    public ISketchupRenderingSession? Session { get; init; }
}

/// <summary>
/// Carries both snapshots, so handlers can compare fields such as IsRunning between the old and new
/// state.
/// </summary>
public class RenderingStateChangedEventArgs : EventArgs
{
    public RenderingState OldState { get; }
    public RenderingState NewState { get; }

    public RenderingStateChangedEventArgs(RenderingState oldState, RenderingState newState)
    {
        OldState = oldState;
        NewState = newState;
    }
}
