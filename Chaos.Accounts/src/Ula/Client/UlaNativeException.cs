/*
 * Exception thrown when the native token library reports an error or returns no token.
 */
using System;
namespace Chaos.Accounts.Ula.Client;

public class UlaNativeException(string message) : Exception(message);
