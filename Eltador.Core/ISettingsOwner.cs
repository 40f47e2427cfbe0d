namespace Eltador.EltadorSettings;

/// <summary>Owns settings objects; runs the triggers their changes start (at once, or queued until a batch ends).</summary>
public partial interface ISettingsOwner
{
    void QueueTriggers(Action action);
}
