namespace Eltador.Views.RendererAssetLibrary.Cosmos;

// The member of RendererCustomAssetSearchPanel its code-behind uses and does not declare.
public partial class RendererCustomAssetSearchPanel
{
	/// <summary>The class of the filter menu's entry of the category shown (its themes draw it in the accent).</summary>
	private const string ActiveFilterItemClass = "ActiveFilterItem";
}
