/*
 * One license held by the user: required id, key and origin type, with optional product name and
 * quantity.
 */
using System.ComponentModel.DataAnnotations;

namespace Eltador.UserAccount.Dto.LicenseManagement;

public class LicenseInformation
{
    [Required]
    public string Id { get; set; } = null!;

    [Required]
    public string Key { get; set; } = null!;

    [Required]
    public LicenseType Type { get; set; }

    public string? ProductName { get; set; }
    public int? Quantity { get; set; }
}
