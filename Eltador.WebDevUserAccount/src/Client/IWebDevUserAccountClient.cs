/*
 * Contract for signing in to a user-account service and then using the returned access token to
 * check its validity or list license keys.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.WebDevUserAccount.Client
{
    public interface IWebDevUserAccountClient
    {
        Task<string> AuthenticateAsync(string login, string password, CancellationToken cancellationToken = default);

        Task<string[]> GetAssociatedLicenseKeysAsync(string accessToken);

        Task<bool> IsValidAsync(string accessToken);
    }
}
