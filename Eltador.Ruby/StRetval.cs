/*
 * What a rb_hash_foreach callback returns (st_retval).
 */
namespace Eltador.Ruby;

public enum StRetval
{
    Continue,
    Stop,
    Delete,
    Check,
}
