/*
 * Product start event carrying the client's info; disposing it does nothing.
 */
using System;

namespace Chaos.NotificationManager.Adapter.Dto;

public sealed class ProductStartedEvent : IProductEvent, IDisposable
{
	public required ClientInfo ClientInfo { get; init; }

	public void Dispose()
	{
	}
}
