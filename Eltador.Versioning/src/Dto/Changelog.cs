/*
 * Holds an installer's release notes as an array of note strings.
 */
namespace Eltador.Versioning.Dto
{
    public class Changelog
    {
        public string[]? Note { get; set; }
    }
}
