/*
 * The constructor of ProductManager's TargetProduct: a connected product, named by its client's
 * product name and shown in the client's product language.
 */
using System.Globalization;
using Chaos.NotificationManager.Adapter.Dto;
using Chaos.NotificationManager.Services;

namespace Chaos.NotificationManager;

public sealed partial class ProductManager
{
    private sealed partial class TargetProduct
    {
        public TargetProduct(INotificationTarget target, ClientInfo clientInfo)
            : base(clientInfo.ProductName.ToString(), CultureInfo.GetCultureInfo(clientInfo.ProductLanguage))
        {
            ProductName = clientInfo.ProductName;
            Target = target;
            _disposeCts = new CancellationTokenSource();
        }
    }
}
