using System.Drawing;

namespace Nova.Draw.Colorful
{
    /// <summary>
    /// 特效方向
    /// </summary>
    public enum MoveDirection
    {
        X,
        Y,
        XY
    }

    /// <summary>
    /// 炫彩字特效图生成：文字像素(与背景色不同的像素)按特效着色，背景像素保持背景色
    /// </summary>
    public class CreatSpecialEffects
    {
        /// <summary>
        /// 渐变效果：颜色沿方向均匀过渡
        /// </summary>
        public Bitmap CreatGradientEffectBitmap(Bitmap textImage, Color backColor, Color[] colors, MoveDirection direction)
        {
            return Paint(textImage, backColor, (x, y, w, h) => Gradient(colors, Position(x, y, w, h, direction)));
        }

        /// <summary>
        /// 渐隐渐现效果：按给定颜色(黑白黑)过渡
        /// </summary>
        public Bitmap CreatFadeInFadeOutBitmap(Bitmap textImage, Color[] colors, Color backColor, MoveDirection direction)
        {
            return CreatGradientEffectBitmap(textImage, backColor, colors, direction);
        }

        /// <summary>
        /// 纹理效果：文字像素取纹理图对应像素
        /// </summary>
        public Bitmap CreatTextureEffectBitmap(Bitmap textImage, Bitmap texture, Color backColor, MoveDirection direction, int step)
        {
            return Paint(textImage, backColor, (x, y, w, h) => texture.GetPixel(x % texture.Width, y % texture.Height));
        }

        private static Bitmap Paint(Bitmap textImage, Color backColor, Func<int, int, int, int, Color> colorAt)
        {
            int w = textImage.Width, h = textImage.Height;
            var result = new Bitmap(w, h);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    var p = textImage.GetPixel(x, y);
                    bool isBack = p.A == 0 || (p.R == backColor.R && p.G == backColor.G && p.B == backColor.B);
                    result.SetPixel(x, y, isBack ? backColor : colorAt(x, y, w, h));
                }
            }
            return result;
        }

        private static double Position(int x, int y, int w, int h, MoveDirection direction)
        {
            switch (direction)
            {
                case MoveDirection.Y:
                    return h > 1 ? (double)y / (h - 1) : 0;
                case MoveDirection.XY:
                    return w + h > 2 ? (double)(x + y) / (w + h - 2) : 0;
                default:
                    return w > 1 ? (double)x / (w - 1) : 0;
            }
        }

        private static Color Gradient(Color[] colors, double t)
        {
            if (colors == null || colors.Length == 0) return Color.White;
            if (colors.Length == 1) return colors[0];
            double pos = t * (colors.Length - 1);
            int i = Math.Min((int)pos, colors.Length - 2);
            double f = pos - i;
            Color a = colors[i], b = colors[i + 1];
            return Color.FromArgb(255, (int)(a.R + (b.R - a.R) * f), (int)(a.G + (b.G - a.G) * f), (int)(a.B + (b.B - a.B) * f));
        }
    }
}
