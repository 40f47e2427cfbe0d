/*
 * Marks a class as needing a license, optionally with manual registration.
 */
namespace Eltador.Views.Licensing;

[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public sealed class LicenseRequiredAttribute : Attribute
{
    public bool ManualRegistration { get; init; }
}
