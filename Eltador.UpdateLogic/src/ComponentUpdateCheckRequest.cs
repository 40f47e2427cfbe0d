/*
 * Record holding a fingerprint and text fields that UpdateCheck hands to native code.
 */
namespace Eltador.UpdateLogic
{
    public record struct ComponentUpdateCheckRequest(
        byte[] Fingerprint,
        string MachineName,
        string UserName,
        string Cad,
        string CadVersion,
        string EltadorVersion,
        string LastOpenedFile);
}
