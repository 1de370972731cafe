namespace Brireria.UI.Program.Controls
{
    /// <summary>
    /// 容器边框的边（上、右、下、左，依次顺时针旋转 90 度）
    /// </summary>
    public enum Direction
    {
        Top,
        Right,
        Bottom,
        Left
    }
}
