/*
 * The account provider the notification center registers beside the account manager. The
 * programs of the first commit only register it; nothing asks it for a member yet.
 */
namespace Chaos.Accounts;

public interface IChaosAccountProvider
{
}

public class ChaosAccountProvider : IChaosAccountProvider
{
}
