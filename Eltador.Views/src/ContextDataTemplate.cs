/*
 * Wraps a DataTemplate so that building runs inside a container resolve of TemplateBuilder, an
 * IContextConsumer. This makes AvaloniaContext.Current point at that resolve while controls are
 * created. Both the plain build and the recycling build go through separate factories. DataType
 * and matching pass straight to the inner template.
 */
using System;
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Metadata;

namespace Eltador.Views;

public partial class ContextDataTemplate : IRecyclingDataTemplate, ITypedDataTemplate
{
    private readonly DataTemplate _inner = new DataTemplate();

    private readonly Func<DataTemplate, object?, TemplateBuilder> _builderFactory;
    /// <summary>
    /// The three-argument factory selects the TemplateBuilder constructor that takes an existing
    /// control for recycling.
    /// </summary>
    private readonly Func<DataTemplate, object?, Control?, TemplateBuilder> _recyclingBuilderFactory;

    public ContextDataTemplate()
    {
        AvaloniaContext.Current.Resolve(out _builderFactory);
        // Both factories are resolved from the context that is current when the template is
        // constructed.
        AvaloniaContext.Current.Resolve(out _recyclingBuilderFactory);
    }

    internal static void Register(ContainerBuilder builder) => builder.RegisterType<TemplateBuilder>();

    [DataType]
    public Type? DataType
    {
        get => _inner.DataType;
        set => _inner.DataType = value;
    }

    [Content]
    [TemplateContent(TemplateResultType = typeof(Control))]
    public object? Content
    {
        get => _inner.Content;
        set => _inner.Content = value;
    }

    public Control? Build(object? data) => _builderFactory(_inner, data).Result;

    /// <summary>
    /// The existing control is passed through to the inner template's recycling Build.
    /// </summary>
    public Control? Build(object? data, Control? existing) => _recyclingBuilderFactory(_inner, data, existing).Result;

    /// <summary>
    /// Matching needs no context, so it skips the resolve.
    /// </summary>
    public bool Match(object? data) => _inner.Match(data);

    private partial class TemplateBuilder : AvaloniaContext.IContextConsumer
    {
        public TemplateBuilder(DataTemplate dataTemplate, object? data) => Result = dataTemplate.Build(data);

        public TemplateBuilder(DataTemplate dataTemplate, object? data, Control? existing) =>
            Result = dataTemplate.Build(data, existing);
    }
}
