/*
 * Email and password credentials sent to authenticate a user; both are marked required.
 */
using System.ComponentModel.DataAnnotations;

namespace Eltador.UserAccount.Dto.Authentication;

public class UserAuthenticationRequest
{
    [Required]
    public string Email { get; set; } = null!;

    [Required]
    public string Password { get; set; } = null!;
}
