/*
 * Account error codes: Ok is zero and every failure is negative.
 */
namespace Chaos.Accounts.Services;

public enum ChaosAccountError
{
    InitializationFailed = -497,
    NoActiveUser = -91,
    NoResponse = -88,
    Outdated = -87,
    ProxyFailure = -86,
    NoBackendConnection = -85,
    BackendServerError = -84,
    UserMismatch = -83,
    Ok = 0
}
