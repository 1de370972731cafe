/*
 * Holds the JSON bodies for the display-control endpoints as classes nested in
 * DisplayControlModel: a control-mode state and settings for the solid color, gradient and grid
 * test patterns. JsonProperty attributes fix the wire names, so renaming a C# property does not
 * change the JSON. Constructors preset defaults, so a new object already carries the values that
 * are sent if the caller changes nothing. Properties they leave out stay at 0, false or null.
 */
using brireria.Core.Device.Control.Reboot.Model;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.DisplayControl.Model
{
    public class DisplayControlModel
    {

        [DataContract]
        public class ControlMode
        {

            /// <summary>
            /// Sent and received as the only field, state; the meaning of its numbers is not
            /// defined here.
            /// </summary>
            [JsonProperty("state")]
            public int State { get; set; }
        }
        [DataContract]
        public class SolidColorTest
        {
            /// <summary>
            /// Defaults are full grayscale 255, the top of its documented 0~255 range, with auto
            /// switching off; Color and AutoSpeed are not set and go out as 0.
            /// </summary>
            public SolidColorTest()
            {
                Grayscale = 255;
                Auto = false;
            }
            /// <summary>
            /// 颜色
            /// </summary>
            [JsonProperty("color")]
            public int Color { get; set; }

            /// <summary>
            /// 灰度 0~255
            /// </summary>
            [JsonProperty("grayscale")]
            public int Grayscale { get; set; }

            /// <summary>
            /// 自动切换
            /// </summary>
            [JsonProperty("auto")]
            public bool Auto { get; set; }

            /// <summary>
            /// 自动切换速度 0~255
            /// </summary>
            [JsonProperty("autoSpeed")]
            public int AutoSpeed { get; set; }

        }

        [DataContract]
        public class GradientTest
        {

            public GradientTest()
            {
                // Level starts at 256 and Speed at 100; movement is off, and Type, MoveDirection
                // and GradientDirection start at 0.
                Level = 256;
                MoveEnable = false;
                MoveDirection = 0;
                Speed = 100;
                Type = 0;
                // GradientOrientation is not set here, so it is sent as 0 under its own name next
                // to gradientDirection.
                GradientDirection = 0;
            }
            /// <summary>
            /// 颜色
            /// </summary>
            [JsonProperty("color")]
            public int Color { get; set; }


            /// <summary>
            /// 等级
            /// </summary>
            [JsonProperty("level")]
            public int Level { get; set; }


            /// <summary>
            /// 滚动速度
            /// </summary>
            [JsonProperty("speed")]
            public int Speed { get; set; }

            /// <summary>
            /// 类型
            /// </summary>
            [JsonProperty("type")]
            public int Type { get; set; }


            /// <summary>
            /// 移动使能
            /// </summary>
            [JsonProperty("moveEnable")]
            public bool MoveEnable { get; set; }

            /// <summary>
            /// 移动方向 (保存方向的值)
            /// </summary>
            [JsonProperty("moveDirection")]
            public int MoveDirection { get; set; }


            /// <summary>
            /// 渐变方向
            /// </summary>
            [JsonProperty("gradientOrientation")]
            public int GradientOrientation { get; set; }


            /// <summary>
            /// 渐变方向
            /// </summary>
            [JsonProperty("gradientDirection")]
            public int GradientDirection { get; set; }
        }
        [DataContract]
        public class GridTest
        {

            public GridTest()
            {
                // 0xFF000000 exceeds int.MaxValue, so unchecked keeps its bit pattern as the
                // negative int -16777216, which is the value the JSON carries; in the same way
                // 0xFFFFFFFF below becomes -1.
                BgColor = unchecked((int)0xFF000000);
                LineWidth = 1;
                LineInterval = 10;
                FgColor = unchecked((int)0xFFFFFFFF);
                // Multiple is not set and stays 0 while isMultiple starts true.
                isMultiple = true;
                // An empty array rather than null makes the field serialize as [] instead of null.
                MixtureModColors = Array.Empty<int>();
                // IsRuning starts true, AutoSpeed at 80 and Grayscale at 255.
                IsRuning = true;
                AutoSpeed = 80;
                Grayscale = 255;
            }
            /// <summary>
            /// 背景颜色
            /// </summary>
            [JsonProperty("bgColor")]
            public int BgColor { get; set; }


            /// <summary>
            /// 线宽
            /// </summary>
            [JsonProperty("lineWidth")]
            public int LineWidth { get; set; }

            /// <summary>
            /// 间距
            /// </summary>
            [JsonProperty("lineInterval")]
            public int LineInterval { get; set; }


            /// <summary>
            /// 线段颜色
            /// </summary>
            [JsonProperty("fgColor")]
            public int FgColor { get; set; }

            /// <summary>
            /// 倍闪功能
            /// </summary>
            [JsonProperty("isMultiple")]
            public bool isMultiple { get; set; }


            /// <summary>
            /// 倍闪频率 50/60/100
            /// </summary>
            [JsonProperty("multiple")]
            public int Multiple { get; set; }


            /// <summary>
            /// 混拾颜色数组
            /// </summary>
            [JsonProperty("mixtureModColors")]
            public int[] MixtureModColors { get; set; }

            /// <summary>
            /// 运行状态
            /// </summary>
            [JsonProperty("isRuning")]
            public bool IsRuning { get; set; }

            /// <summary>
            /// 灰度
            /// </summary>
            [JsonProperty("grayscale")]
            public int Grayscale { get; set; }



            /// <summary>
            /// 自动切换速度
            /// </summary>
            [JsonProperty("autoSpeed")]
            public int AutoSpeed { get; set; }

        }
    }
}
