/*
 * Reports, per package guid, whether its migration succeeded.
 */
using System;

namespace Eltador.WebStandalone.Dto
{
    public class ChaosMigrationResult
    {
        public Guid WebStandaloneGuid { get; set; }

        public bool WasSuccessful { get; set; }
    }
}
