/*
 * Base window for notifications that holds the Product it was opened for. It gives subclasses
 * loggers named after the concrete window type, and logs the product id on open and a closing
 * message on close, each before the base handler runs.
 */
namespace Chaos.NotificationManager;

using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Logging;

[SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
public abstract class NotificationWindow : Window
{
    public Product Product { get; }

    protected NotificationWindow(Product product)
    {
        Product = product;
    }

    /// <summary>
    /// Does nothing when no Error-level logger is available.
    /// </summary>
    protected void LogException(Exception ex)
        => Logger.TryGet(LogEventLevel.Error, GetType().Name)?.Log(this, "{ex}", ex);

    protected ParametrizedLogger? InfoLogger
        => Logger.TryGet(LogEventLevel.Information, GetType().Name);

    protected override void OnOpened(EventArgs e)
    {
        InfoLogger?.Log(this, "Opening for {product}", Product.ProductId);
        base.OnOpened(e);
    }

    protected override void OnClosed(EventArgs e)
    {
        InfoLogger?.Log(this, "Closing");
        base.OnClosed(e);
    }
}
