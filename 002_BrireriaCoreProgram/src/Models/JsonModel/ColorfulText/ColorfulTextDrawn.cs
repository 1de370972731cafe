/*
 * Produces an effect background bitmap the same size as a rendered text image, using the effect
 * settings held in the static _contentInfo. CreatBkgImage turns the configured hex colors into
 * Color values, picks fade, horizontal, vertical or oblique gradient, or texture by EffectType,
 * and hands the pixel work to CreatSpecialEffects. Missing settings are filled with defaults
 * written back into _contentInfo, so a call can change the shared settings it reads. An effect
 * type with no case, or a failure in the texture branch, returns a blank bitmap.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Nova.Draw.Colorful;
using Color = System.Drawing.Color;

namespace Brireria.Core.Program.Models.JsonModel.ColorfulText;

public class ColorfulTextDrawn
{
    #region 字段
    private Image effectBkgImage;
    private Bitmap textImage;
    /// <summary>
    /// Shared by every instance and every call. CreatBkgImage reads EffectTypeInfo from here rather
    /// than from a parameter, so callers must set it before drawing, and any defaults CreatBkgImage
    /// writes into it stay for later calls.
    /// </summary>
    public static ColorfulTextMediaContentInfo _contentInfo = new ColorfulTextMediaContentInfo();
    #endregion
    #region 方法
    /// <summary>
    /// Win32 GDI import that sets the extra spacing added between characters drawn on the given
    /// device context.
    /// </summary>
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    public static extern int SetTextCharacterExtra(
        IntPtr hdc,		//handle	to	device	context 设备场景句柄 
        int nCharExtra	//extra-space	value 额外的空格值
    );

    /// <summary>
    /// 创建渐变图片
    /// </summary>
    /// <param name="textImage"></param>
    /// <returns></returns>
    public Bitmap CreatBkgImage(Bitmap textImage)
    {
        var width = textImage.Width;
        var height = textImage.Height;
        var creatorBitmap = new CreatSpecialEffects();
        // Starts as an empty bitmap sized like the text image. It is returned as is when no case
        // below replaces it, for example with an effect type that has no case or after an
        // exception in the texture branch.
        var result = new Bitmap(width, height);
        var backColorPot = result.GetPixel(0, 0);
        var specialColors = new List<Color>();
        // A null list gets six default colors, stored back into the shared settings.
        // ColorfulTextEffectTypeInfo's constructor already sets two colors, so this applies only
        // when the list was later set to null, for example by a JSON "colors": null.
        if (_contentInfo.TextProperty.EffectTypeInfo.ColorList == null)
        {
            _contentInfo.TextProperty.EffectTypeInfo.ColorList = new List<string>
            {
                "#FF0000",
                "#00FFFF",
                "#00FF00",
                "#FFFF00",
                "#0000FF",
                "#FF00FF"
            };
        }

        // Each entry is parsed with ColorTranslator.FromHtml, so "#00FFFF" becomes R 0, G 255, B
        // 255. This runs outside the try below, so a malformed entry throws to the caller.
        for (var i = 0;
             i < _contentInfo.TextProperty.EffectTypeInfo.ColorList.Count;
             i++)
        {
            specialColors.Add(ColorTranslator.FromHtml(
                _contentInfo.TextProperty.EffectTypeInfo.ColorList[i]));
        }

        switch (_contentInfo.TextProperty.EffectTypeInfo.EffectType)
        {
            case ColorfulTextEffectType.FADE_IN_FADE_OUT:
                {
                    // Fade ignores the configured colors and always uses black, white, black, in
                    // that order, moving along X.
                    specialColors.Clear();
                    specialColors.Add(Color.Black);
                    specialColors.Add(Color.White);
                    specialColors.Add(Color.Black);
                    result = creatorBitmap.CreatFadeInFadeOutBitmap(textImage,
                        specialColors.ToArray(), Color.FromArgb(0, 0, 1), MoveDirection.X);
                    break;
                }
            case ColorfulTextEffectType.GRADIENT_HORIZONTAL:
                {
                    // The three gradient cases make the same call with the configured colors and
                    // differ only in direction: X for horizontal, Y for vertical and XY for
                    // oblique.
                    result = creatorBitmap.CreatGradientEffectBitmap(textImage,
                        Color.FromArgb(0, 0, 1), specialColors.ToArray(),
                        MoveDirection.X);
                    break;
                }
            case ColorfulTextEffectType.GRADIENT_VERTICAL:
                {
                    result = creatorBitmap.CreatGradientEffectBitmap(textImage,
                        Color.FromArgb(0, 0, 1), specialColors.ToArray(),
                        MoveDirection.Y);
                    break;
                }
            case ColorfulTextEffectType.GRADIENT_OBLIQUE:
                {
                    result = creatorBitmap.CreatGradientEffectBitmap(textImage,
                        Color.FromArgb(0, 0, 1), specialColors.ToArray(),
                        MoveDirection.XY);
                    break;
                }
            case ColorfulTextEffectType.TEXTURE:
                {
                    // Any exception while loading or applying the texture is swallowed, which
                    // leaves result as the blank bitmap.
                    try
                    {
                        // A missing texture file switches the shared setting to the bundled
                        // default path, so later calls use that path too.
                        if (!File.Exists(_contentInfo.TextProperty.EffectTypeInfo.TempTexturePath))
                        {
                            //临时目录中 不存在 就用默认的图
                            _contentInfo.TextProperty.EffectTypeInfo.TempTexturePath =
                                @"\Themes\Images\ColorfulTextMedia\texture1.jpg";                            
                        }
                        var fs = new FileStream(
                            _contentInfo.TextProperty.EffectTypeInfo.TempTexturePath, FileMode.Open, FileAccess.Read,
                            FileShare.ReadWrite);
                        // The image reads from the stream until it is copied into a scaled bitmap,
                        // so the stream is closed only after that copy, with the original disposed.
                        effectBkgImage = Image.FromStream(fs);
                        //texture
                        var effectBkg = new Bitmap(effectBkgImage, width, height);
                        effectBkgImage.Dispose();
                        effectBkgImage = null;
                        fs.Close();
                        fs = null;
                        // The scaled texture is applied along X, with the same Color.FromArgb(0,
                        // 0, 1) argument that every case passes.
                        result = creatorBitmap.CreatTextureEffectBitmap(
                            textImage, effectBkg, Color.FromArgb(0, 0, 1), MoveDirection.X, 1);
                        effectBkg.Dispose();
                        effectBkg = null;
                    }
                    catch (Exception)
                    {
                        //加载图片错误 或 纹理转换错误
                    }

                    break;
                }
        }

        return result;
    }
    #endregion
}
