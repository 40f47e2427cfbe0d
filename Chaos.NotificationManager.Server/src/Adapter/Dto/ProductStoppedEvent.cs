/*
 * Product stop event with no data; its Dispose is empty and never fails.
 */
using System;

namespace Chaos.NotificationManager.Adapter.Dto;

public sealed class ProductStoppedEvent : IProductEvent, IDisposable
{
	public void Dispose()
	{
	}
}
