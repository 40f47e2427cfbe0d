using Eltador.Cad.CustomObjects;

namespace Eltador.ViewModels.CustomObjects;

/// <summary>Edits the model file a selected external-document object links to.</summary>
public class ExternalDocumentEditViewModel(ICadCustomObjects cadCustomObjects) : CustomObjectEditViewModel(cadCustomObjects)
{
    private ExternalDocument? _editedObject;

    public string? Filepath => _editedObject?.Filepath;

    /// <summary>The linked document; setting a new one writes it to the selected object.</summary>
    public ExternalDocument? EditedObject
    {
        get => _editedObject;
        set
        {
            if (SetProperty(ref _editedObject, value))
            {
                RaisePropertyChanged(nameof(Filepath));
                OnEdited();
            }
        }
    }

    public void Load(ExternalDocument document)
    {
        _editedObject = document;
        RaisePropertyChanged(nameof(EditedObject));
        RaisePropertyChanged(nameof(Filepath));
    }

    protected override CustomObject? CurrentObject() => _editedObject;
}
