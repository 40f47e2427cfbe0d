/*
 * Init-only settings read when a web view is created: certificate handling, error page HTML, the
 * web message channel and its send format, a user script, and download and upload callbacks.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Eltador.Views.WebView;

public class WebViewOptions
{
    public bool IgnoreCertificateErrors { get; init; } = false;
    
    public string? ErrorHtml { get; init; } = null;

    public string? WebMessageHandlerName { get; init; } = null;

    [StringSyntax(StringSyntaxAttribute.CompositeFormat)]
    public string? WebMessageSendJsFormat { get; init; } = null;
    
    public string? UserScript { get; init; } = null;

    public DownloadLocationCallback? DownloadLocationCallback { get; init; } = null;

    public PickFilesForUploadCallback? PickFilesForUploadCallback { get; init; } = null;
}
