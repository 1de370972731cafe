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
        /// 入场动画列表，Mvalue 为 AnimationType 的值，Svalue 为枚举名，显示名称缺省为其 Description
        /// </summary>
        public List<MemberValue> GetAnimationTypeList()
        {
            var list = new List<MemberValue>();
            foreach (AnimationType type in System.Enum.GetValues(typeof(AnimationType)))
            {
                string name = type.ToString();
                string description = typeof(AnimationType).GetField(name)?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
                list.Add(Create("AnimationType_" + name, description, (int)type, name));
            }
            return list;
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
