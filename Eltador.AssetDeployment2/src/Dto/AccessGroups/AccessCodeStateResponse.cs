/*
 * Answer to an access-code check: a single flag telling whether the code is valid.
 */
using System.Diagnostics.CodeAnalysis;

namespace Eltador.AssetDeployment2.Dto.AccessGroups
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public class AccessCodeStateResponse
    {
        public bool IsValid { get; set; }
    }
}
