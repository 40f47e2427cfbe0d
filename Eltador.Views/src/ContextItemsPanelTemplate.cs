/*
 * Wraps an ItemsPanelTemplate so that building the panel runs inside a container resolve of an
 * IContextConsumer builder, giving controls created by the template the resolve as
 * AvaloniaContext.Current.
 */
using System;
using Autofac;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Metadata;
using Avalonia.Styling;

namespace Eltador.Views;

public partial class ContextItemsPanelTemplate : ITemplate
{
    private readonly ItemsPanelTemplate _inner = new ItemsPanelTemplate();
    private readonly Func<ItemsPanelTemplate, TemplateBuilder> _builderFactory;

    public ContextItemsPanelTemplate()
    {
        AvaloniaContext.Current.Resolve(out _builderFactory);
    }

    internal static void Register(ContainerBuilder builder) => builder.RegisterType<TemplateBuilder>();

    [Content]
    [TemplateContent(TemplateResultType = typeof(Panel))]
    public object Content
    {
        get => _inner.Content;
        set => _inner.Content = value;
    }

    /// <summary>
    /// Each call resolves a fresh builder, whose constructor builds the panel.
    /// </summary>
    public Panel Build() => _builderFactory(_inner).Result;

    object ITemplate.Build() => Build();

    private partial class TemplateBuilder: AvaloniaContext.IContextConsumer
    {
        public TemplateBuilder(ItemsPanelTemplate template) => Result = template.Build();
    }
}
