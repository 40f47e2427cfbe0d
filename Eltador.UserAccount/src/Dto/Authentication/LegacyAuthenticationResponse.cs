/*
 * Token returned by the legacy login flow, with an account flag defaulting to true.
 */
using System.ComponentModel.DataAnnotations;

namespace Eltador.UserAccount.Dto.Authentication;

public class LegacyAuthenticationResponse
{
    [Required]
    public string Token { get; set; } = null!;
    public bool HasAccount { get; set; } = true;
}
