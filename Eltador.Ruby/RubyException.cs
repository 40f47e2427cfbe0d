/*
 * A Ruby exception raised by a call made through RubyApi, with Ruby's class and message.
 */
namespace Eltador.Ruby;

public class RubyException(string message) : Exception(message);
