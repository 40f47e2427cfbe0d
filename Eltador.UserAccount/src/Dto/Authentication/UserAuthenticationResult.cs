/*
 * Authentication outcomes numbered by group: invalid credentials at 101, token problems in 2xx,
 * session problems in 3xx.
 */
namespace Eltador.UserAccount.Dto.Authentication;

public enum UserAuthenticationResult
{
    Success = 0,

    CredentialsInvalid = 101,

    TokenInvalid = 201,
    TokenExpired = 202,
    TokenRevoked = 203,

    SessionInvalid = 301,
    SessionExpired = 302,
    SessionRevoked = 303,
    SessionNotFound = 304
}
