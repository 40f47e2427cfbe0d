/*
 * Contract for fetching the license keys tied to an access token.
 */
using System.Threading.Tasks;

namespace Eltador.UserAccount.Client;

public interface IUserAccountClient
{
    Task<string[]> GetAssociatedLicenseKeysAsync(string accessToken);
}
