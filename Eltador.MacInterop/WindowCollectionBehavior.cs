namespace Eltador.MacInterop.AppKit;

/// <summary>AppKit's NSWindowCollectionBehavior flags (the ones the views set).</summary>
[Flags]
public enum WindowCollectionBehavior : ulong
{
    Default = 0,
    ParticipatesInCycle = 1 << 5,
    FullScreenAuxiliary = 1 << 8,
    FullScreenDisallowsTiling = 1 << 12,
}
