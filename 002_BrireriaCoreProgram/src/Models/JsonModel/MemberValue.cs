using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Models.Enums;
using System.ComponentModel;
using System.Reflection;
using Config;
using System.Collections.ObjectModel;
using System.IO;

namespace Brireria.Core.Program.Models.JsonModel
{
    /// <summary>
    /// 下拉框成员：显示名称、整型值、字符串值
    /// </summary>
    public class MemberValue
    {
        /// <summary>
        /// 显示名称
        /// </summary>
        public string Member { get; set; }

        /// <summary>
        /// 整型值
        /// </summary>
        public int Mvalue { get; set; }

        /// <summary>
        /// 字符串值
        /// </summary>
        public string Svalue { get; set; }

        /// <summary>
        /// 显示名称的资源key
        /// </summary>
        public string ResourceKey { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 分组名称的资源key
        /// </summary>
        public string TypeResourceKey { get; set; }

        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// 图案边框素材所在文件夹
        /// </summary>
        public static string PatternBorderFolder { get; set; } = Path.Combine(CommonFolderHelper.DefaultStartupFolder, "Images", "Border");

        private static ObservableCollection<MemberValue> _patternBorderStyles;

        /// <summary>
        /// 图案边框：Svalue 为下发到终端的文件名(MD5+扩展名)，ImagePath 为本地图片，Mvalue 为边框样式(大于5)
        /// </summary>
        public static ObservableCollection<MemberValue> PatternBorderStyles
        {
            get
            {
                if (_patternBorderStyles == null)
                {
                    var list = new ObservableCollection<MemberValue>();
                    if (Directory.Exists(PatternBorderFolder))
                    {
                        foreach (var file in Directory.GetFiles(PatternBorderFolder).OrderBy(x => x))
                        {
                            list.Add(new MemberValue
                            {
                                Member = Path.GetFileNameWithoutExtension(file),
                                Mvalue = 6 + list.Count,
                                Svalue = file.GetMD5WithFilePath() + Path.GetExtension(file),
                                ImagePath = file
                            });
                        }
                    }
                    _patternBorderStyles = list;
                }
                return _patternBorderStyles;
            }
        }

        /// <summary>
        /// 切换语言后按资源key刷新显示名称
        /// </summary>
        public static void UpdateMember(List<MemberValue> memberValues)
        {
            if (memberValues == null) return;
            foreach (var item in memberValues)
            {
                if (item == null) continue;
                if (!string.IsNullOrEmpty(item.ResourceKey))
                {
                    item.Member = ResourceDictionaryManager.GetResource(item.ResourceKey, item.Member);
                }
                if (!string.IsNullOrEmpty(item.TypeResourceKey))
                {
                    item.Type = ResourceDictionaryManager.GetResource(item.TypeResourceKey, item.Type);
                }
            }
        }

        /// <summary>
        /// 环境监测画面布局样式，Svalue 为样式编号
        /// </summary>
        public List<MemberValue> GetStyleRT()
        {
            var list = new List<MemberValue>();
            for (int i = 1; i <= 4; i++)
            {
                list.Add(Create("RealTime_Style" + i, i.ToString(), i, i.ToString()));
            }
            return list;
        }

        /// <summary>
        /// 温度显示小数位数，Svalue 为位数
        /// </summary>
        public static ObservableCollection<MemberValue> GetDisplayBitList()
        {
            var list = new ObservableCollection<MemberValue>();
            for (int i = 0; i <= 2; i++)
            {
                list.Add(Create("RealTime_DisplayBit" + i, i.ToString(), i, i.ToString()));
            }
            return list;
        }

        /// <summary>
        /// 入场动画列表，Mvalue 为 AnimationType 的值，Svalue 为枚举名，显示名称缺省为其 Description；
        /// 资源key 按顺序为 AnimationType1、AnimationType2…，AnimationType1 为无动画
        /// </summary>
        public List<MemberValue> GetAnimationTypeList()
        {
            var list = new List<MemberValue>();
            foreach (AnimationType type in System.Enum.GetValues(typeof(AnimationType)))
            {
                string name = type.ToString();
                string description = GetDescription(type) ?? name;
                list.Add(Create("AnimationType" + (list.Count + 1), description, (int)type, name));
            }
            return list;
        }

        /// <summary>
        /// JT节目支持的入场动画（JtRichTextWidget 有协议码的类型），资源key 与 GetAnimationTypeList 相同
        /// </summary>
        public static List<MemberValue> GetJtAnimationTypeList()
        {
            var jtTypes = new[]
            {
                AnimationType.NONE_RENDER, AnimationType.REVEAL_RENDER_TO_UP, AnimationType.REVEAL_RENDER_TO_BOTTOM,
                AnimationType.REVEAL_RENDER_RIGHT_TO_LEFT, AnimationType.REVEAL_RENDER_LEFT_TO_RIGHT,
                AnimationType.BOTTOM_MOVING_IN, AnimationType.TOP_MOVE_IN, AnimationType.RIGHT_MOVE_IN,
                AnimationType.LEFT_MOVE_IN, AnimationType.FADE_IN, AnimationType.RANDOM
            };
            return new MemberValue().GetAnimationTypeList().Where(x => jtTypes.Contains((AnimationType)x.Mvalue)).ToList();
        }

        /// <summary>
        /// 滚动方向列表，Mvalue 为 MoveType 的值，Svalue 为枚举名；withRotation 时加上顺时针、逆时针
        /// </summary>
        public ObservableCollection<MemberValue> GetScrollType10(bool withRotation)
        {
            var types = new List<MoveType> { MoveType.MARQUEE_LEFT, MoveType.MARQUEE_RIGHT, MoveType.MARQUEE_UP, MoveType.MARQUEE_DOWN };
            if (withRotation)
            {
                types.Add(MoveType.CLOCK_WISE);
                types.Add(MoveType.ANTI_CLOCK_WISE);
            }
            return new ObservableCollection<MemberValue>(types.Select(CreateMoveType));
        }

        /// <summary>
        /// RSS 滚动方式：静止加四个滚动方向
        /// </summary>
        public static ObservableCollection<MemberValue> GetRSSScrollType()
        {
            var list = new MemberValue().GetScrollType10(false);
            list.Insert(0, CreateMoveType(MoveType.NONE));
            return list;
        }

        /// <summary>
        /// 彩色文字滚动方向：左右上下
        /// </summary>
        public static ObservableCollection<MemberValue> GetColorTextScrollType() => new MemberValue().GetScrollType10(false);

        /// <summary>
        /// 滚动速度方式：按步长、按像素
        /// </summary>
        public static ObservableCollection<MemberValue> GetScrollSpeedTypeList() =>
            new() { Create("ScrollSpeedType_Step", "Step", 0, "Step"), Create("ScrollSpeedType_Pixel", "Pixel", 1, "Pixel") };

        /// <summary>
        /// 彩色文字特效：悬浮(阴影)、描边，Member 缺省即 Svalue
        /// </summary>
        public static ObservableCollection<MemberValue> GetTextEffectType() =>
            new() { Create("Suspension", "Suspension", 0, "Suspension"), Create("Stroke", "Stroke", 1, "Stroke") };

        /// <summary>
        /// 彩色文字类型：三种渐变各有 2~6 种颜色(Mvalue 0~4)，另有渐隐渐现；Svalue 为 ColorfulTextEffectType 名
        /// </summary>
        public static ObservableCollection<MemberValue> GetColorfulTextType()
        {
            var list = new ObservableCollection<MemberValue>();
            foreach (var type in new[] { ColorfulTextEffectType.GRADIENT_HORIZONTAL, ColorfulTextEffectType.GRADIENT_VERTICAL, ColorfulTextEffectType.GRADIENT_OBLIQUE, ColorfulTextEffectType.FADE_IN_FADE_OUT })
            {
                string description = GetDescription(type);
                int count = type == ColorfulTextEffectType.FADE_IN_FADE_OUT ? 1 : 5;
                for (int i = 0; i < count; i++)
                {
                    list.Add(Create($"ColorfulTextType_{type}{i + 2}", count == 1 ? description : $"{description} {i + 2}", i, type.ToString()));
                }
            }
            return list;
        }

        /// <summary>
        /// 文字转语音的发音人，Mvalue 为 AudioAttribute.Speaker
        /// </summary>
        public static List<MemberValue> GetSpeakerList() =>
            new() { Create("Text_Speaker0", "Speaker 0", 0, "0"), Create("Text_Speaker1", "Speaker 1", 1, "1") };

        /// <summary>
        /// JT模拟时钟表盘，Svalue 为 AnalogClock.BackgroundImgPath 下的表盘图片名
        /// </summary>
        public static ObservableCollection<MemberValue> GetDialStyleList()
        {
            var list = new ObservableCollection<MemberValue>();
            for (int i = 1; i <= 4; i++)
            {
                var item = Create("DialStyle" + i, i.ToString(), i, $"clock0{i}.png");
                item.ImagePath = Path.Combine(AnalogClockMedia.AnalogClock.BackgroundImgPath, item.Svalue);
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// 日期格式，separator 为 "/" 或 "-"；Svalue 为数字时钟的日期正则，显示名称为去掉 $ 的格式
        /// </summary>
        public static ObservableCollection<MemberValue> GetDateStyle(string separator)
        {
            var formats = new[] { "$yyyy{0}$MM{0}$dd", "$MM{0}$dd{0}$yyyy", "$dd{0}$MM{0}$yyyy", "$yyyy{0}$MM", "$MM{0}$dd" };
            return new ObservableCollection<MemberValue>(formats.Select((f, i) =>
            {
                string regular = string.Format(f, separator);
                return new MemberValue { Member = regular.Replace("$", ""), Mvalue = i, Svalue = regular };
            }));
        }

        /// <summary>
        /// 中文日期格式：年月日格式在前，其后为 GetDateStyle 的各项
        /// </summary>
        public static ObservableCollection<MemberValue> GetZHDateStyle(string separator)
        {
            var list = GetDateStyle(separator);
            list.Insert(0, new MemberValue { Member = "yyyy年MM月dd日", Mvalue = -1, Svalue = "$yyyy年$MM月$dd日" });
            return list;
        }

        /// <summary>
        /// 窗口边框类型，Mvalue 为 BorderType 的值
        /// </summary>
        public static ObservableCollection<MemberValue> GetBorderType()
        {
            var list = new ObservableCollection<MemberValue>();
            foreach (BorderType type in System.Enum.GetValues(typeof(BorderType)))
            {
                list.Add(Create("BorderType_" + type, type.ToString(), (int)type, type.ToString()));
            }
            return list;
        }

        /// <summary>
        /// 颜色边框样式，Mvalue 为 Border.Style（0~5，大于5为图案边框）
        /// </summary>
        public static ObservableCollection<MemberValue> GetColorBorderStyles()
        {
            var list = new ObservableCollection<MemberValue>();
            for (int i = 0; i <= 5; i++)
            {
                list.Add(Create("BorderStyle" + i, i.ToString(), i, i.ToString()));
            }
            return list;
        }

        /// <summary>
        /// 切换语言后刷新颜色边框样式名称
        /// </summary>
        public static void UpdateColorBorderStyles(List<MemberValue> memberValues) => UpdateMember(memberValues);

        /// <summary>
        /// 枚举成员的 Description 特性，没有时为 null
        /// </summary>
        private static string GetDescription(System.Enum value) =>
            value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description;

        private static MemberValue CreateMoveType(MoveType type)
        {
            string description = GetDescription(type) ?? type.ToString();
            return Create("MoveType_" + type, description, (int)type, type.ToString());
        }

        /// <summary>
        /// 时区列表，Svalue 为时区ID，显示名称为当前语言的时区名
        /// </summary>
        public static ObservableCollection<MemberValue> GetTimeZone()
        {
            var list = new ObservableCollection<MemberValue>();
            foreach (var timeZone in TimeZoneTool.GetTimeZoneList())
            {
                list.Add(new MemberValue { Member = timeZone.Name, Svalue = timeZone.TimeZoneID });
            }
            return list;
        }

        private static MemberValue Create(string resourceKey, string defaultName, int mvalue, string svalue)
        {
            return new MemberValue
            {
                ResourceKey = resourceKey,
                Member = ResourceDictionaryManager.GetResource(resourceKey, defaultName),
                Mvalue = mvalue,
                Svalue = svalue
            };
        }
    }
}
