/*
 * Result of a user authentication: the issued access token with its type, format and lifetime,
 * plus a status code from UserAuthenticationResult.
 */
using System.ComponentModel.DataAnnotations;

namespace Eltador.UserAccount.Dto.Authentication;

public class UserAuthenticationResponse
{
    [Required]
    public string AccessToken { get; set; } = null!;

    [Required]
    public string TokenType { get; set; } = null!;

    [Required]
    public string TokenFormat { get; set; } = null!;

    [Required]
    public int ExpiresIn { get; set; }

    [Required]
    public UserAuthenticationResult Result { get; set; }
}
