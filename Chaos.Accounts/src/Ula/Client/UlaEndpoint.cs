using System;
using Chaos.Accounts.Utils;
using Chaos.WebServices.Endpoints;

namespace Chaos.Accounts.Ula.Client;

public sealed class UlaEndpoint : IEndpoint
{
    public UlaEndpoint(IUlaInfoProvider ulaInfoProvider)
        => Uri = new Uri($"http://localhost:{ulaInfoProvider.Port}/");

    public Uri Uri { get; }
}
