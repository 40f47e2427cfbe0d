using Avalonia;

namespace Eltador.AvaloniaTheme;

public static partial class MatrixExtensions
{
    /// <summary>The transform applied around <paramref name="origin"/> instead of around (0, 0).</summary>
    public static Matrix WithTransformOrigin(this Matrix matrix, Point origin) =>
        Matrix.CreateTranslation(-origin.X, -origin.Y) * matrix * Matrix.CreateTranslation(origin.X, origin.Y);
}
