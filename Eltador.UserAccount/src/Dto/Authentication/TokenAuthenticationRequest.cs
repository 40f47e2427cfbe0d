/*
 * Request body holding one access token, which validation marks as required.
 */
using System.ComponentModel.DataAnnotations;


namespace Eltador.UserAccount.Dto.Authentication
{
    public class TokenAuthenticationRequest
    {
        [Required]
        public string AccessToken { get; set; }
    }
}
