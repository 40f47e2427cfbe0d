namespace Eltador.ViewModels.MaterialLibrary;

/// <summary>Where the load of a tile's data is.</summary>
public enum LoadingState
{
    Waiting,
    Success,
    Error,
}

/// <summary>Where the replacement of the editor's material by a library material is.</summary>
public enum ReplacingMaterialStates
{
    NoSelection,
    NoSelection_CannotPreview,
    Replacing,
    Replace_Failed,
    Replace_Success,
    Applying,
    DifferentCategory,
}

/// <summary>How a tile's data load is scheduled: for the listing (cancelled when its tile goes away) or right away.</summary>
public enum OperationSchedule
{
    Immediate,
    Listing,
}

/// <summary>What an import starts with, for the debug log.</summary>
public class JsonLogMessage
{
    public int SelectedMaterialsCount { get; init; }
    public Guid? FilteredCategoryId { get; init; }
    public bool? IsNaturalMaterialsFilterEnabled { get; init; }
    public bool? IsSmartMaterialsFilterEnabled { get; init; }
    public bool? IsOwnMaterialsFilterEnabled { get; init; }
}
