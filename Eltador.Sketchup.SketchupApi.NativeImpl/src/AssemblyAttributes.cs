/*
 * The native calls pass structs with bool fields and spans of chars as they are, which needs
 * runtime marshalling off.
 */
[assembly: System.Runtime.CompilerServices.DisableRuntimeMarshalling]
