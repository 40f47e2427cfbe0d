using System.ComponentModel;

namespace Eltador.ViewModels.SiteContext;

/// <summary>A site-context element in the panel's tree: its name, visibility, selection and hover.</summary>
public interface IMetadataView : INotifyPropertyChanged
{
    object Item { get; }

    string DisplayName { get; }

    IMetadataView? Parent { get; }

    bool IsHidden { get; set; }

    bool IsAnyAncestorHidden { get; }

    bool IsSelected { get; set; }

    bool IsHighlighted { get; set; }
}
