namespace Eltador.EltadorSettings;

public partial interface ISingleValueObject : IRendererSetting
{
}
