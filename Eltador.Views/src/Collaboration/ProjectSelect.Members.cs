namespace Eltador.Views.Collaboration;

// The project list holds its weak subscriptions for as long as it lives.
public partial class ProjectSelect : IWeakSubscriptionLifetime
{
}
