/*
 * Bindable, JSON-serialized settings for the colored-text effect: the effect type, a hex color
 * list and texture paths. The constructor seeds two colors and runs the default texture through
 * GreatCopyPic, which copies the texture file into a cache folder under a content-hash name. After
 * construction, a change to TempTexturePath re-runs that copy and raises ShowTexturePath. A change
 * to UserTexturePath raises ShowTexturePath only.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Uitls.Models;
using Newtonsoft.Json;
using Brireria.Core.Program.Models.Enums;
using Config;

namespace Brireria.Core.Program.Models.JsonModel.ColorfulText;

[DataContract]
public class ColorfulTextEffectTypeInfo:ViewModelBase
{
    private ColorfulTextEffectType _effectType;
    private List<string> _colorList;
    private string _texturePath;
    private string _tempTexturePath;
    private string _userTexturePath;
    
    public ColorfulTextEffectTypeInfo()
    {
        if (ColorList==null)
        {
            ColorList = new List<string>
            {
                "#FF0000",
                "#00FFFF"
            };
        }
        TempTexturePath = CommonFolderHelper.TexturePath;
        GreatCopyPic();
        // The handler is attached after the constructor's own assignments, so those assignments do
        // not re-enter GreatCopyPic through it.
        PropertyChanged += ColorfulTextEffectTypeInfo_PropertyChanged;
    }

    private void ColorfulTextEffectTypeInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "TempTexturePath":
                GreatCopyPic();
                RaisePropertyChanged("ShowTexturePath");
                break;
            case "UserTexturePath":
                RaisePropertyChanged("ShowTexturePath");
                break;
        }
    }

    /// <summary>
    /// 获取或设置 效果类型名称
    /// </summary>
    [JsonProperty("type")]
    public ColorfulTextEffectType EffectType
    {
        set => SetProperty(ref _effectType, value, true);
        get => _effectType;
    }

    /// <summary>
    /// Replace makes a loaded "colors" array take the place of the constructor's two-color default
    /// instead of being appended to it.
    /// </summary>
    [JsonProperty("colors", ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<string> ColorList
    {
        set => SetProperty(ref _colorList, value, true);
        get => _colorList;
    }

    [JsonProperty("texture")]
    public string TexturePath
    {
        set => SetProperty(ref _texturePath, value, true);
        get => _texturePath;
    }

    //纹理要用
    [JsonProperty]
    public string TempTexturePath
    {
        set => SetProperty(ref _tempTexturePath, value, true);
        get => _tempTexturePath;
    }

    [JsonProperty]
    public string UserTexturePath
    {
        set => SetProperty(ref _userTexturePath, value, true);
        get => _userTexturePath;
    }

    /// <summary>
    /// A non-empty user path wins. When UserTexturePath is null or "", the cached TempTexturePath
    /// is shown.
    /// </summary>
    public string ShowTexturePath => string
        .IsNullOrEmpty(UserTexturePath) ? TempTexturePath : UserTexturePath;

    private void GreatCopyPic()
    {
        if (!File.Exists(TempTexturePath)) //可能能找不到  恢复默认
        {
            TempTexturePath = CommonFolderHelper.TexturePath;
        }
        var tempPath = CommonFolderHelper.GetColorfulTextMediaCacheFolder("");
        _ = Directory.CreateDirectory(tempPath);
        // The cached name is the file's MD5 plus its original extension, so the same image picked
        // twice maps to one cache file. Only that file name goes into TexturePath.
        var newfileName = FileManager.GetMD5WithFilePath(
            TempTexturePath, false)+System.IO.Path.GetExtension(TempTexturePath);
        TexturePath = newfileName;
        var tarFilePath = System.IO.Path.Combine(tempPath, newfileName);
        if (!File.Exists(tarFilePath))
        {
            FileManager.CopyFile(TempTexturePath, tarFilePath);
        }

        // Skipping an equal assignment matters because a changed TempTexturePath re-runs this
        // method through the handler. On that second pass the target is the same, so the chain
        // stops.
        if (TempTexturePath != tarFilePath)
        {
            TempTexturePath = tarFilePath;
        }
    }
}
