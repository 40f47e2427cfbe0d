/*
 * An access group as returned by the service: its Guid, its name and the access code tied to it.
 */
using System;
using Eltador.WebServices.Options;

namespace Eltador.AssetDeployment2.Dto.AccessGroups
{
    public class AccessGroupResponse : IGuid
    {
        public Guid Guid { get; set; }

        public string Name { get; set; }

        public string AccessCode { get; set; }
    }
}
