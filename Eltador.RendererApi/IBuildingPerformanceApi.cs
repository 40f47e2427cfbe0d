using Eltador.RendererApi.DataModel;
using GlmSharp;

namespace Eltador.RendererApi;

/// <summary>The renderer's coloured room overlay: rooms are meshes drawn in a colour of the colour table.</summary>
public interface IBuildingPerformanceApi
{
    EltadorResult DeleteAllRooms();

    EltadorResult CreateOrModifyRoom(uint roomId, PlaceholderTransformation transformation, BuildingPerformanceGeometryParams geometry, uint colorIndex);

    EltadorResult SetColorTable(vec4[] colors);
}
