/*
 * Four directions a triangle can point: left, right, top or bottom.
 */
namespace Brireria.UI.Common.View;

public enum TriangleDirection
{
    Left,
    Right,
    Top,
    Bottom
}
