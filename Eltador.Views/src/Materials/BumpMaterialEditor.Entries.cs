using Eltador.Collections;

namespace Eltador.Views.Materials
{
    /// <summary>
    /// The height-map kinds the combo box offers; the editor is also the lifetime of its weak
    /// subscription to the view model.
    /// </summary>
    public partial class BumpMaterialEditor : IWeakSubscriptionLifetime
    {
        public FilteredObservableCollectionView<ComboBoxEntry> BumpMapKindEntries { get; }
    }
}
