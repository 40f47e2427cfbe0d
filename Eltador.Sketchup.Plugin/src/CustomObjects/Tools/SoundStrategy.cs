/*
 * Edits a sound source: a flat speaker-shaped proxy whose size grows with volume and is turned
 * toward the camera when drawn, plus two translucent disks showing the full-volume and zero-volume
 * distances around the center of a PositionedToolModel. Distances are stored in meters in the
 * record Data and converted to inches for drawing and handles. The two radius handles keep
 * DistanceAtFullVolume no greater than DistanceAtZeroVolume. CreateDefinitionAndInstance writes
 * Data into a new component definition and places an instance at the model's current
 * transformation inside one named model operation.
 */
using System.IO;
using System.Linq;
using System;
using System.Collections.Generic;
using Eltador.Cad.Attributes;
using Eltador.Cad.CustomObjects;
using Eltador.ExtensionMethods;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.UnitConversion;
using GlmSharp;
using Eltador.Localization;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools
{
    public class SoundStrategy : ICustomObjectStrategy
    {
        public PositionedToolModel Model { get; } = new();

        private readonly CustomObjectSerializer _customObjectSerializer;
        public Sound Data { get; set; }
        CustomObject ICustomObjectStrategy.Data => Data;

        ToolBaseModel ICustomObjectStrategy.Model => Model;

        public SoundStrategy(CustomObjectSerializer customObjectSerializer)
        {
            _customObjectSerializer = customObjectSerializer;
        }

        public IEnumerable<ToolAction> CreateAdditionalEditTools(ISketchup sketchup, ISketchupFactory sketchupFactory)
        {
            // Full-volume handle. The zero-volume distance is pushed out when the new radius
            // passes it: with full 2 m and zero 3 m, dragging full to 4 m also sets zero to 4 m.
            yield return new ChangeRadiusAction(() => LengthUnitConverter.MeterToInch(Data.DistanceAtFullVolume), radius =>
            {
                radius = LengthUnitConverter.InchToMeter(radius);
                Data = Data with
                {
                    DistanceAtFullVolume = radius,
                    DistanceAtZeroVolume = Math.Max(Data.DistanceAtZeroVolume, radius)
                };
            }, () => Model.Center!.Value, () => dvec3.UnitZ);
            // Zero-volume handle. It pulls the full-volume distance in when shrunk below it, so
            // the order is kept from both sides; it uses the opposite direction (-Z) from the
            // first handle.
            yield return new ChangeRadiusAction(() => LengthUnitConverter.MeterToInch(Data.DistanceAtZeroVolume), radius =>
            {
                radius = LengthUnitConverter.InchToMeter(radius);
                Data = Data with
                {
                    DistanceAtZeroVolume = radius,
                    DistanceAtFullVolume = Math.Min(Data.DistanceAtFullVolume, radius)
                };
            }, () => Model.Center!.Value, () => -dvec3.UnitZ);
        }

        public CombinedVertexIndexBuffer CreateProxyGeometry()
        {
            return CreateSpeakerContour(GetSize());
        }

        public BoundingBox GetProxyExtents()
        {
            var size = GetSize();
            // Half-sizes match the contour (x up to ±2·size, z up to ±3·size); y uses ±2·size as
            // well because the billboard rotation about Z can swing the contour's x extent into y.
            var size3 = new dvec3(2 * size, 2 * size, 3 * size);
            return new BoundingBox
            {
                Minimum = -size3,
                Maximum = size3
            };
        }

        private double GetSize()
        {
            // Volume 0 gives size 2 and volume 20 gives 3, so every size value of the contour
            // scales with volume.
            return 2 + Data.Volume / 20;
        }

        private CombinedVertexIndexBuffer CreateSpeakerContour(double size)
        {
            // All points lie in the y = 0 plane, so the contour faces along Y. Vertex 0 at the
            // origin is the shared hub of all six triangles; the points form a body between x =
            // -2·size and 0 and a horn flaring to ±3·size at x = 2·size.
            var vertices = new[]
            {
                new dvec3(0, 0, 0),
                new dvec3(-2 * size, 0, size),
                new dvec3(0, 0, size),
                new dvec3(2 * size, 0, 3 * size),
                new dvec3(-2 * size, 0, -size),
                new dvec3(0, 0, -size),
                new dvec3(2 * size, 0, -3 * size)
            };
            var indices = new[]
            {
                0, 2, 1,
                0, 3, 2,
                0, 6, 3,
                0, 5, 6,
                0, 4, 5,
                0, 1, 4
            };
            return new CombinedVertexIndexBuffer
            {
                Vertices = vertices,
                Indices = indices
            };
        }

        public BoundingBox GetToolExtents()
        {
            var proxyExtents = GetProxyExtents();
            var distanceInInch = LengthUnitConverter.MeterToInch(Data.DistanceAtZeroVolume);
            // The range disks are flat in the XY plane, so this box has no height and only the
            // proxy reaches above and below the center.
            var size3 = new dvec3(distanceInInch, distanceInInch, 0);
            var toolExtents = new BoundingBox
            {
                Minimum = -size3,
                Maximum = size3
            };
            // The boxes are built around the origin and only moved to the sound's center at the
            // end.
            return BoundingBox.Translate(proxyExtents + toolExtents, Model.Center!.Value);
        }

        public void DrawTool(IView view)
        {
            // The billboard rotation is applied first in local space, then the model
            // transformation places it.
            var transformation = Model.GetCurrentTransformation() * GetBillboardRotation(view);
            dvec3 Transformed(dvec3 x) => (transformation * new dvec4(x, 1)).xyz;

            dvec3[] triangles = [.. CreateProxyGeometry().ToVertexBuffer().Select(Transformed)];
            view.SetDrawingColor(ToolUtils.HighlightColor);
            view.DrawTriangles(triangles);

            // Disk out to the full-volume distance in translucent red.
            var size = LengthUnitConverter.MeterToInch(Data.DistanceAtFullVolume);
            dvec3[] volumeFull = [.. ToolUtils.CreateDiskFan(size).Select(Transformed)];
            view.SetDrawingColor(new gvec4<byte>(255, 0, 0, 35));
            view.DrawTriangleFan(volumeFull);

            var hiddenExtend = LengthUnitConverter.MeterToInch(Data.DistanceAtZeroVolume);
            // Ring between the full-volume and zero-volume distances in translucent green, so the
            // two areas don't overlap.
            dvec3[] volumeZero = [.. ToolUtils.CreateOuterDisk(size, hiddenExtend).Select(Transformed)];
            view.SetDrawingColor(new gvec4<byte>(0, 255, 0, 35));
            view.DrawTriangles(volumeZero);
        }

        public IComponentInstance CreateDefinitionAndInstance(IModel model)
        {
            return model.RunOperation(SketchUp.Objects_Sound_Place_Name, () =>
            {
                // Only the file name of the sound, not its full path, goes into the definition
                // name.
                IComponentDefinition definition = model.CreateDefinition($"Eltador.SoundSource {Path.GetFileName(Data.SoundFilepath)}");
                _customObjectSerializer.Write(definition, Data);
                var transformation = Model.GetCurrentTransformation();
                return model.CreateInstance(definition, transformation);
            });
        }

        public static dmat4 GetBillboardRotation(IView view)
        {
            dvec3 forward = view.Camera.Direction;
            // atan2(x, y) is the camera's horizontal heading, and rotating by its negative turns
            // local Y onto it; e.g. a camera looking along +X gives π/2, and Y rotated by -π/2
            // becomes +X. Camera pitch is ignored.
            var rotation = dmat4.RotateZ(-Math.Atan2(forward.x, forward.y));
            return rotation;
        }
    }
}
