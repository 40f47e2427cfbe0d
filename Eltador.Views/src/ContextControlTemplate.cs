/*
 * Wraps a ControlTemplate so that each Build runs inside a container resolve of TemplateBuilder.
 * TemplateBuilder is an IContextConsumer, so AvaloniaContext pushes a context while the template
 * builds, and the controls it creates see that resolve as AvaloniaContext.Current.
 */
using System;
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Metadata;

namespace Eltador.Views;

public partial class ContextControlTemplate: IControlTemplate
{
    private readonly ControlTemplate _inner = new ControlTemplate();
    private readonly Func<ControlTemplate, TemplatedControl?, TemplateBuilder> _builderFactory;

    public ContextControlTemplate()
    {
        // Uses whichever context is current when the template is constructed, usually during XAML
        // loading.
        AvaloniaContext.Current.Resolve(out _builderFactory);
    }

    /// <summary>
    /// Called by AvaloniaContext.Module so that the builder factory can be resolved.
    /// </summary>
    internal static void Register(ContainerBuilder builder) => builder.RegisterType<TemplateBuilder>();

    [Content]
    [TemplateContent(TemplateResultType = typeof(Control))]
    public object Content
    {
        get => _inner.Content;
        set => _inner.Content = value;
    }

    public Type? TargetType
    {
        get => _inner.TargetType;
        set => _inner.TargetType = value;
    }

    /// <summary>
    /// Each call resolves a new builder; its constructor builds the template while the resolve is
    /// still in progress.
    /// </summary>
    public TemplateResult<Control> Build(TemplatedControl? control) => _builderFactory(_inner, control).Result;

    private partial class TemplateBuilder: AvaloniaContext.IContextConsumer
    {
        public TemplateBuilder(ControlTemplate template, TemplatedControl? control) => Result = template.Build(control);
    }
}
