/*
 * Wraps a generic Template so that Build runs inside a container resolve of an IContextConsumer
 * builder, and controls created during the build see that resolve as AvaloniaContext.Current.
 */
using System;
using Autofac;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Metadata;
using Avalonia.Styling;

namespace Eltador.Views;

public partial class ContextTemplate: ITemplate
{
    private readonly Template _inner = new Template();
    private readonly Func<Template, TemplateBuilder> _builderFactory;

    public ContextTemplate()
    {
        AvaloniaContext.Current.Resolve(out _builderFactory);
    }

    internal static void Register(ContainerBuilder builder) => builder.RegisterType<TemplateBuilder>();

    [Content]
    [TemplateContent(TemplateResultType = typeof(Control))]
    public object? Content
    {
        get => _inner.Content;
        set => _inner.Content = value;
    }

    /// <summary>
    /// Each call resolves a fresh builder, whose constructor builds the content.
    /// </summary>
    public Control? Build() => _builderFactory(_inner).Result;

    object? ITemplate.Build() => Build();

    private partial class TemplateBuilder: AvaloniaContext.IContextConsumer
    {
        public TemplateBuilder(Template template) => Result = template.Build();
    }
}
