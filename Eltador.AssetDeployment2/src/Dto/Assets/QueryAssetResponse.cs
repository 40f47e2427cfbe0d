/*
 * A page of assets, plus two maps from a tag or category Guid to an integer count returned with
 * the query.
 */
using System;
using System.Collections.Generic;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Dto.Assets
{
    public class QueryAssetResponse : PaginationResult<AssetResponse>
    {
        public IDictionary<Guid, int> TagHits { get; set; }

        public IDictionary<Guid, int> CategoryHits { get; set; }
    }
}
