namespace Eltador;

/// <summary>
/// Something weak subscriptions can hang on: while it lives the handlers stay attached, once it is
/// collected (or, for a <see cref="WeakSubscriptionLifetime"/>, disposed) they detach.
/// </summary>
public interface IWeakSubscriptionLifetime
{
}
