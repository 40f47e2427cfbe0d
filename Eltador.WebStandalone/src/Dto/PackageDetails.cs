/*
 * Server-side description of an uploaded package, returned by both clients' read calls.
 */
using System;

namespace Eltador.WebStandalone.Dto
{
    public class PackageDetails
    {
        public Guid Id { get; set; }

        public string ProjectName { get; set; }

        public DateTime CreateTime { get; set; }

        public string ViewLink { get; set; }

        public bool IsHostedInCollaboration { get; set; }
    }
}
