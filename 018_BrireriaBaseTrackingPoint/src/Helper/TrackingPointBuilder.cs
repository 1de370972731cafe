/*
 * Static factory methods turn the facts of one user action into a freshly built properties object
 * for a tracking event. Those facts include a device serial, a terminal type, a success flag, a
 * failure reason and action-specific values. Each method either fixes an operation-type enum
 * member or takes one from the caller, and passes it to OperationTypeConverter.ToChineseString for
 * the operation label; most also map the success flag through ToResultString, so the result is
 * stored as text, not a bool. Action-specific data is either copied as a plain string or
 * serialized with Json.NET into compact JSON placed in Value. The class holds no fields, so calls
 * are independent of each other and of order, and each call returns a new object the caller owns.
 */
using System.Collections.Generic;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.TrackingPoint.Models.Properties;
using Newtonsoft.Json;

namespace Brireria.Base.TrackingPoint.Helper
{
    /// <summary>
    /// 埋点属性构建工具类
    /// </summary>
    public static class TrackingPointBuilder
    {
        #region 终端控制埋点属性构建

        /// <summary>
        /// Reboot has no parameter of its own, so Value is set explicitly to an empty string rather
        /// than to JSON. reason and modelId default to empty strings, so a caller reporting a
        /// success can omit both and they are recorded as "" rather than null.
        /// </summary>
        public static TerminalControlProperties BuildRebootProperties(
            ControlPageName pageName, string terminalType, string sn, bool success, string reason = "", string modelId = "")
        {
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.Reboot),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = ""
            };
        }

        /// <summary>
        /// The new color temperature is wrapped as the single member newValue and serialized, so
        /// 5000 yields Value = {"newValue":5000}. The number stays a JSON number, not a quoted
        /// string, and the remaining fields follow the same mapping as the reboot builder.
        /// </summary>
        public static TerminalControlProperties BuildColorTemperatureProperties(
            ControlPageName pageName, string terminalType, string sn, int colorTemperature, bool success, string reason = "", string modelId = "")
        {
            // The anonymous member name newValue becomes the JSON key exactly as written, because
            // Json.NET's default settings keep property names unchanged; renaming the member
            // changes the key that anything reading Value sees.
            var valueObj = new { newValue = colorTemperature };
            // SerializeObject without a Formatting argument writes compact JSON with no spaces or
            // line breaks, which keeps Value a single-line string.
            var valueStr = JsonConvert.SerializeObject(valueObj);
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.ColorTemperature),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = valueStr
            };
        }

        /// <summary>
        /// Same shape as the color temperature builder with the Brightness operation type, so 80
        /// gives {"newValue":80}. No range check is made here: any int the caller passes, including
        /// a negative one, is recorded as is.
        /// </summary>
        public static TerminalControlProperties BuildBrightnessProperties(
            ControlPageName pageName, string terminalType, string sn, int brightness, bool success, string reason = "", string modelId = "")
        {
            var valueObj = new { newValue = brightness };
            var valueStr = JsonConvert.SerializeObject(valueObj);
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.Brightness),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = valueStr
            };
        }

        /// <summary>
        /// Volume follows the same newValue pattern. A volume of 0 is written as {"newValue":0} and
        /// not dropped, because Json.NET's default settings include default values.
        /// </summary>
        public static TerminalControlProperties BuildVolumeProperties(
            ControlPageName pageName, string terminalType, string sn, int volume, bool success, string reason = "", string modelId = "")
        {
            var valueObj = new { newValue = volume };
            var valueStr = JsonConvert.SerializeObject(valueObj);
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.Volume),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = valueStr
            };
        }

        /// <summary>
        /// Unlike the numeric builders, the ScreenStatus value is first turned into a string
        /// through OperationTypeConverter.ToChineseString, so newValue is a JSON string holding
        /// that label and the enum's number never appears in Value.
        /// </summary>
        public static TerminalControlProperties BuildScreenStatusProperties(
            ControlPageName pageName, string terminalType, string sn, ScreenStatus screenStatus, bool success, string reason = "", string modelId = "")
        {
            // Converting before serializing matters: handing the enum itself to Json.NET with
            // default settings would write its underlying integer instead of a label.
            var valueObj = new { newValue = OperationTypeConverter.ToChineseString(screenStatus) };
            var valueStr = JsonConvert.SerializeObject(valueObj);
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.ScreenStatus),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = valueStr
            };
        }

        /// <summary>
        /// Mirrors the screen status builder for PlayStatus: the enum is converted to its label
        /// first, then wrapped as {"newValue":"&lt;label&gt;"}.
        /// </summary>
        public static TerminalControlProperties BuildPlayStatusProperties(
            ControlPageName pageName, string terminalType, string sn, PlayStatus playStatus, bool success, string reason = "", string modelId = "")
        {
            var valueObj = new { newValue = OperationTypeConverter.ToChineseString(playStatus) };
            var valueStr = JsonConvert.SerializeObject(valueObj);
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.PlayStatus),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = valueStr
            };
        }

        /// <summary>
        /// Play-from-start carries no value, so like reboot it stores an empty string in Value and
        /// records only the label, page, device and result.
        /// </summary>
        public static TerminalControlProperties BuildPlayFromStartProperties(
            ControlPageName pageName, string terminalType, string sn, bool success, string reason = "", string modelId = "")
        {
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.PlayFromStart),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = ""
            };
        }

        /// <summary>
        /// Clear storage takes no payload either; Value is an explicit empty string, and a failed
        /// call is described only through reason.
        /// </summary>
        public static TerminalControlProperties BuildClearStorageProperties(
            ControlPageName pageName, string terminalType, string sn, bool success, string reason = "", string modelId = "")
        {
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.ClearStorage),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = ""
            };
        }

        /// <summary>
        /// Records only that the password change was attempted and whether it succeeded. No
        /// password text is among the parameters, and Value is an explicit empty string.
        /// </summary>
        public static TerminalControlProperties BuildChangePasswordProperties(
            ControlPageName pageName, string terminalType, string sn, bool success, string reason = "", string modelId = "")
        {
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.ChangePassword),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = ""
            };
        }

        /// <summary>
        /// The new device name is wrapped as newValue. Json.NET escapes quotes and control
        /// characters, so a name A"B becomes {"newValue":"A\"B"}, and a null name becomes
        /// {"newValue":null} rather than an exception.
        /// </summary>
        public static TerminalControlProperties BuildRenameDeviceProperties(
            ControlPageName pageName, string terminalType, string sn, string newDeviceName, bool success, string reason = "", string modelId = "")
        {
            var valueObj = new { newValue = newDeviceName };
            var valueStr = JsonConvert.SerializeObject(valueObj);
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.RenameDevice),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = valueStr
            };
        }

        /// <summary>
        /// A dictionary is used instead of an anonymous type because the inner key comes from
        /// runtime data. With mode "m" and value "v" the result is {"输入源切换":{"m":"v"}}, where the
        /// outer key is a fixed literal.
        /// </summary>
        public static TerminalControlProperties BuildInputSourceProperties(
            ControlPageName pageName, string terminalType, string sn, string inputSourceMode, string inputSourceValue, bool success, string reason = "", string modelId = "")
        {
            // The outer dictionary is typed object so its value can be the nested dictionary.
            // Dictionary refuses null keys, so a null inputSourceMode makes this initializer throw
            // ArgumentNullException before anything is serialized.
            var valueDict = new Dictionary<string, object>
            {
                { "输入源切换", new Dictionary<string, string> { { inputSourceMode, inputSourceValue } } }
            };
            var valueStr = JsonConvert.SerializeObject(valueDict);
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.InputSource),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = valueStr
            };
        }

        /// <summary>
        /// Play settings are grouped into two nested objects, single_play and multi_screen_splice.
        /// Each switch_status comes from a bool mapped to 开 when true and 关 otherwise, and all
        /// other settings are copied verbatim. Because duration and count arrive as strings, they
        /// appear quoted in the JSON.
        /// </summary>
        public static TerminalControlProperties BuildInputPlaySettingsProperties(
            ControlPageName pageName, string terminalType, string sn, bool singlePlayEnabled, string playDuration, string fillStyle,
            bool multiScreenEnabled, string spliceDirection, string spliceMode, string spliceCount, bool success, string reason = "", string modelId = "")
        {
            // The snake_case member names become the JSON keys as written, and Json.NET emits them
            // in declaration order, so reordering members here reorders the serialized text.
            var valueObj = new
            {
                single_play = new
                {
                    switch_status = singlePlayEnabled ? "开" : "关",
                    play_duration = playDuration,
                    fill_style = fillStyle
                },
                multi_screen_splice = new
                {
                    switch_status = multiScreenEnabled ? "开" : "关",
                    splice_direction = spliceDirection,
                    splice_mode = spliceMode,
                    splice_count = spliceCount
                }
            };
            // Example: singlePlayEnabled true, playDuration "10", fillStyle "f",
            // multiScreenEnabled false, direction "d", mode "s", count "2" gives
            // {"single_play":{"switch_status":"开","play_duration":"10","fill_style":"f"},"multi_screen_splice":{"switch_status":"关","splice_direction":"d","splice_mode":"s","splice_count":"2"}}.
            var valueStr = JsonConvert.SerializeObject(valueObj);
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.InputPlaySettings),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = valueStr
            };
        }

        /// <summary>
        /// powerControlValue is copied straight into Value with no JSON wrapping. Here Value holds
        /// whatever text the caller supplies, unlike the newValue builders, so any formatting is
        /// the caller's responsibility.
        /// </summary>
        public static TerminalControlProperties BuildPowerControlProperties(
            ControlPageName pageName, string terminalType, string sn, string powerControlValue, bool success, string reason = "", string modelId = "")
        {
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.PowerControl),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = powerControlValue
            };
        }

        /// <summary>
        /// node and username are recorded twice: in their own fields NodeVar and UsernameVar, and
        /// inside Value as JSON. Changing how one is filled without the other makes the two copies
        /// disagree.
        /// </summary>
        public static TerminalControlProperties BuildBindCloudPlatformProperties(
            ControlPageName pageName, string terminalType, string sn, string node, string username, bool success, string reason = "", string modelId = "")
        {
            // The explicit member names make the keys "node" and "username", so node "n1" and
            // username "u" give {"node":"n1","username":"u"}.
            var valueObj = new { node = node, username = username };
            var valueStr = JsonConvert.SerializeObject(valueObj);
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.BindCloudPlatform),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                NodeVar = node,
                UsernameVar = username,
                Value = valueStr
            };
        }

        /// <summary>
        /// Resolution is nested three levels deep, with two fixed literal keys above the width and
        /// height. For example, 1920 by 1080 gives
        /// {"设置画面分辨率":{"画面分辨率":{"width":1920,"height":1080}}}.
        /// </summary>
        public static TerminalControlProperties BuildScreenResolutionProperties(
            ControlPageName pageName, string terminalType, string sn, int width, int height, bool success, string reason = "", string modelId = "")
        {
            // The innermost object uses projection initializers, so its member names, and
            // therefore its JSON keys, are taken from the parameter names width and height;
            // renaming those parameters silently changes the keys.
            var valueObj = new { 设置画面分辨率 = new { 画面分辨率 = new { width, height } } };
            var valueStr = JsonConvert.SerializeObject(valueObj);
            return new TerminalControlProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(TerminalControlOperationType.ScreenResolution),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                TerminalType = terminalType,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = valueStr
            };
        }

        /// <summary>
        /// Builds the connect event with no JSON and no page name. Only the first six parameters
        /// are required; every descriptive field after them defaults to an empty string, so details
        /// the caller omits are recorded as "" rather than null. Each parameter maps one-to-one
        /// onto a property.
        /// </summary>
        public static ConnectTerminalProperties BuildConnectTerminalProperties(
            string terminalConnectType, string terminalName, string terminalType, string terminalIp, string sn, bool success,
            string reason = "", string modelId = "", string modelVar = "", string terminalHeightVar = "",
            string terminalWidthVar = "", string osVersionVar = "", string appVersionVar = "",
            string terminalFpgaVersionVar = "", string recieveCardMcuVersionVar = "",
            string recieveCardFpgaVersionVar = "", string heightVar = "", string widthVar = "")
        {
            return new ConnectTerminalProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ConnectTerminalOperationType.ConnectTerminal),
                TerminalConnectType = terminalConnectType,
                TerminalNameVar = terminalName,
                TerminalType = terminalType,
                TerminalIpVar = terminalIp,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                ModelVar = modelVar,
                TerminalHeightVar = terminalHeightVar,
                TerminalWidthVar = terminalWidthVar,
                OsVersionVar = osVersionVar,
                AppVersionVar = appVersionVar,
                TerminalFpgaVersionVar = terminalFpgaVersionVar,
                RecieveCardMcuVersionVar = recieveCardMcuVersionVar,
                RecieveCardFpgaVersionVar = recieveCardFpgaVersionVar,
                HeightVar = heightVar,
                WidthVar = widthVar
            };
        }

        /// <summary>
        /// Uses the same parameter list and field mapping as the connect builder, differing only in
        /// the LoginTerminal operation type. A field added to one of the two must be added to the
        /// other to keep the events alike.
        /// </summary>
        public static ConnectTerminalProperties BuildLoginTerminalProperties(
            string terminalConnectType, string terminalName, string terminalType, string terminalIp, string sn, bool success,
            string reason = "", string modelId = "", string modelVar = "", string terminalHeightVar = "",
            string terminalWidthVar = "", string osVersionVar = "", string appVersionVar = "",
            string terminalFpgaVersionVar = "", string recieveCardMcuVersionVar = "",
            string recieveCardFpgaVersionVar = "", string heightVar = "", string widthVar = "")
        {
            return new ConnectTerminalProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ConnectTerminalOperationType.LoginTerminal),
                TerminalConnectType = terminalConnectType,
                TerminalNameVar = terminalName,
                TerminalType = terminalType,
                TerminalIpVar = terminalIp,
                SnVar = sn,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                ModelVar = modelVar,
                TerminalHeightVar = terminalHeightVar,
                TerminalWidthVar = terminalWidthVar,
                OsVersionVar = osVersionVar,
                AppVersionVar = appVersionVar,
                TerminalFpgaVersionVar = terminalFpgaVersionVar,
                RecieveCardMcuVersionVar = recieveCardMcuVersionVar,
                RecieveCardFpgaVersionVar = recieveCardFpgaVersionVar,
                HeightVar = heightVar,
                WidthVar = widthVar
            };
        }

        #endregion

        #region 节目发布埋点属性构建
        /// <summary>
        /// The operation type is supplied by the caller, so this single builder serves every
        /// PublishOperationType member. Among the optional parameters programMd5 comes before
        /// modelId, so positional callers must supply programMd5 first.
        /// </summary>
        public static PublishProperties BuildPublishProgramProperties(
            PublishOperationType operationType, string terminalType, string sn,
            string programName, string programId, string programType,
            bool success, string reason = "", string programMd5 = "", string modelId = "")
        {
            return new PublishProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(operationType),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ProgramId = programId,
                ProgramType = programType,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ProgramMd5 = programMd5,
                ModelId = modelId
            };
        }
        #endregion

        #region 超级节目埋点属性构建
        /// <summary>
        /// This is the only super-program builder that accepts a value, which is copied into Value
        /// unchanged. The other builders in this group leave Value unassigned.
        /// </summary>
        public static SuperProgramProperties BuildImportSuperProgramProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string value = "", string modelId = "")
        {
            return new SuperProgramProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SuperProgramOperationType.ImportSuperProgram),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                Value = value,
                ModelId = modelId
            };
        }

        /// <summary>
        /// New schedule records terminal, serial, program name and result. Value is not assigned,
        /// so it keeps whatever the properties type initializes it to.
        /// </summary>
        public static SuperProgramProperties BuildNewScheduleProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new SuperProgramProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SuperProgramOperationType.NewSchedule),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        /// <summary>
        /// Same fields as the new-schedule builder; only the GenerateSchedule operation type
        /// differs.
        /// </summary>
        public static SuperProgramProperties BuildGenerateScheduleProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new SuperProgramProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SuperProgramOperationType.GenerateSchedule),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        /// <summary>
        /// Delete schedule follows the same mapping, with a failure reason passed through
        /// unchanged.
        /// </summary>
        public static SuperProgramProperties BuildDeleteScheduleProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new SuperProgramProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SuperProgramOperationType.DeleteSchedule),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        /// <summary>
        /// Publish schedule records a single device by serial; it differs from the batch builder
        /// below only by operation type.
        /// </summary>
        public static SuperProgramProperties BuildPublishScheduleProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new SuperProgramProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SuperProgramOperationType.PublishSchedule),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        /// <summary>
        /// Batch publish still takes a single sn string; grouping several devices into that value,
        /// if needed, is left to the caller.
        /// </summary>
        public static SuperProgramProperties BuildBatchPublishScheduleProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new SuperProgramProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SuperProgramOperationType.BatchPublishSchedule),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        #endregion

        #region 节目管理埋点属性构建
        /// <summary>
        /// Records the program's solution size as two ints plus a size-type string, and sets Value
        /// to an explicit empty string. The height parameter comes before width, so passing them in
        /// the usual width-then-height order would swap the two fields.
        /// </summary>
        public static ProgramManagementProperties BuildNewProgramProperties(
            string terminalType, string sn, string programName,
            int solutionHeightVar, int solutionWidthVar, string solutionSizeType,
            bool success, string reason = "", string modelId = "")
        {
            return new ProgramManagementProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ProgramManagementOperationType.NewProgram),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                SolutionHeightVar = solutionHeightVar,
                SolutionWidthVar = solutionWidthVar,
                SolutionSizeType = solutionSizeType,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = ""
            };
        }
        /// <summary>
        /// playMode is stored raw in Value. No solution dimensions are set, unlike the new-program
        /// and device-import builders.
        /// </summary>
        public static ProgramManagementProperties BuildUsbPlayProperties(
            string terminalType, string sn, string programName, string playMode,
            bool success, string reason = "", string modelId = "")
        {
            return new ProgramManagementProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ProgramManagementOperationType.UsbPlay),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = playMode
            };
        }
        /// <summary>
        /// Same fields and Value handling as the new-program builder, with the DeviceImportProgram
        /// operation type, including the height-before-width parameter order.
        /// </summary>
        public static ProgramManagementProperties BuildDeviceImportProgramProperties(
            string terminalType, string sn, string programName,
            int solutionHeightVar, int solutionWidthVar, string solutionSizeType,
            bool success, string reason = "", string modelId = "")
        {
            return new ProgramManagementProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ProgramManagementOperationType.DeviceImportProgram),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                SolutionHeightVar = solutionHeightVar,
                SolutionWidthVar = solutionWidthVar,
                SolutionSizeType = solutionSizeType,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId,
                Value = ""
            };
        }
        /// <summary>
        /// Import program records only the name, device and result. Value is left unassigned,
        /// unlike the builders above that set it to "".
        /// </summary>
        public static ProgramManagementProperties BuildImportProgramProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new ProgramManagementProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ProgramManagementOperationType.ImportProgram),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        /// <summary>
        /// Copy program uses the same minimal mapping as import, differing only in operation type.
        /// </summary>
        public static ProgramManagementProperties BuildCopyProgramProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new ProgramManagementProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ProgramManagementOperationType.CopyProgram),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        /// <summary>
        /// Generate program follows the same minimal mapping.
        /// </summary>
        public static ProgramManagementProperties BuildGenerateProgramProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new ProgramManagementProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ProgramManagementOperationType.GenerateProgram),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        /// <summary>
        /// Delete program follows the same minimal mapping; the name identifies the program, since
        /// no id is recorded.
        /// </summary>
        public static ProgramManagementProperties BuildDeleteProgramProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new ProgramManagementProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ProgramManagementOperationType.DeleteProgram),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        /// <summary>
        /// Edit program follows the same minimal mapping.
        /// </summary>
        public static ProgramManagementProperties BuildEditProgramProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new ProgramManagementProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ProgramManagementOperationType.EditProgram),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        /// <summary>
        /// Preview program follows the same minimal mapping.
        /// </summary>
        public static ProgramManagementProperties BuildPreviewProgramProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new ProgramManagementProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ProgramManagementOperationType.PreviewProgram),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        /// <summary>
        /// Export program follows the same minimal mapping.
        /// </summary>
        public static ProgramManagementProperties BuildExportProgramProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new ProgramManagementProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ProgramManagementOperationType.ExportProgram),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        /// <summary>
        /// Read program follows the same minimal mapping.
        /// </summary>
        public static ProgramManagementProperties BuildReadProgramProperties(
            string terminalType, string sn, string programName,
            bool success, string reason = "", string modelId = "")
        {
            return new ProgramManagementProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ProgramManagementOperationType.ReadProgram),
                TerminalType = terminalType,
                SnVar = sn,
                ProgramName = programName,
                ResultVar = OperationTypeConverter.ToResultString(success),
                ReasonVar = reason,
                ModelId = modelId
            };
        }
        #endregion

        #region 设置相关构建器
        /// <summary>
        /// Settings builders fill only the operation label and, for the switch actions, Value. No
        /// terminal, serial, result or reason is set here. The chosen work mode string is copied
        /// into Value unchanged.
        /// </summary>
        public static SettingsProperties BuildWorkModeSwitchProperties(string workMode)
        {
            return new SettingsProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SettingsOperationType.WorkModeSwitch),
                Value = workMode
            };
        }

        /// <summary>
        /// The selected appearance string is copied unchanged into Value.
        /// </summary>
        public static SettingsProperties BuildAppearanceSwitchProperties(string appearance)
        {
            return new SettingsProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SettingsOperationType.AppearanceSwitch),
                Value = appearance
            };
        }

        /// <summary>
        /// The selected language string is copied unchanged into Value.
        /// </summary>
        public static SettingsProperties BuildLanguageSwitchProperties(string language)
        {
            return new SettingsProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SettingsOperationType.LanguageSwitch),
                Value = language
            };
        }

        /// <summary>
        /// This builder and the argument-free ones after it set only OperationTypeVar. Value and
        /// every other property keep whatever the properties type initializes them to.
        /// </summary>
        public static SettingsProperties BuildFirmwareUpdateProperties()
        {
            return new SettingsProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SettingsOperationType.FirmwareUpdate)
            };
        }

        /// <summary>
        /// Records only that advanced login was chosen.
        /// </summary>
        public static SettingsProperties BuildAdvancedLoginProperties()
        {
            return new SettingsProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SettingsOperationType.AdvancedLogin)
            };
        }

        /// <summary>
        /// Records only that a check for updates was triggered.
        /// </summary>
        public static SettingsProperties BuildCheckUpdateProperties()
        {
            return new SettingsProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SettingsOperationType.CheckUpdate)
            };
        }

        /// <summary>
        /// Records only that the user manual was opened.
        /// </summary>
        public static SettingsProperties BuildUserManualProperties()
        {
            return new SettingsProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SettingsOperationType.UserManual)
            };
        }

        /// <summary>
        /// Records only that the about page was opened.
        /// </summary>
        public static SettingsProperties BuildAboutUsProperties()
        {
            return new SettingsProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SettingsOperationType.AboutUs)
            };
        }

        /// <summary>
        /// Records only the download-app action.
        /// </summary>
        public static SettingsProperties BuildDownloadAppProperties()
        {
            return new SettingsProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SettingsOperationType.DownloadApp)
            };
        }

        /// <summary>
        /// Records only that the debug tool was opened.
        /// </summary>
        public static SettingsProperties BuildDebugToolProperties()
        {
            return new SettingsProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(SettingsOperationType.DebugTool)
            };
        }
        #endregion

        #region 一键启动埋点属性构建
        /// <summary>
        /// Every parameter is optional. The list fields are plain strings, so callers must
        /// pre-format any lists. valueObj accepts any object, which Json.NET serializes from its
        /// public properties and fields.
        /// </summary>
        public static ExpressStartProperties BuildExpressStartProperties(
            string expressUserKey = "",
            string terminalStatusList = "",
            string terminalHeightList = "",
            string terminalWidthList = "",
            string expressPreferenceSet = "",
            object valueObj = null
        )
        {
            // A null valueObj gives an empty Value instead of the text "null" that
            // SerializeObject(null) would produce, so an event without a payload is recorded as
            // "".
            var valueStr = valueObj != null ? JsonConvert.SerializeObject(valueObj) : string.Empty;
            return new ExpressStartProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(StartOperationType.Start),
                ExpressUserKey = expressUserKey,
                TerminalStatusListVar = terminalStatusList,
                TerminalHeightListVar = terminalHeightList,
                TerminalWidthListVar = terminalWidthList,
                ExpressPreferenceSet = expressPreferenceSet,
                Value = valueStr
            };
        }
        #endregion

        #region 设备选择埋点属性构建
        /// <summary>
        /// This overload fixes the operation type to HomeTabClickOperationType.All. Counts of 10, 7
        /// and 3 give {"all_count":10,"online_count":7,"offline_count":3}; the counts are not
        /// checked to add up or to be non-negative.
        /// </summary>
        public static HomeTabClickProperties BuildHomeTabClickProperties(
            int allCount, int onlineCount, int offlineCount)
        {
            var valueObj = new { all_count = allCount, online_count = onlineCount, offline_count = offlineCount };
            var valueStr = JsonConvert.SerializeObject(valueObj);
            return new HomeTabClickProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(HomeTabClickOperationType.All),
                Value = valueStr
            };
        }

        /// <summary>
        /// Builds the same count payload as the overload above, but with a caller-chosen operation
        /// type. The JSON key names are written out in both overloads, so a change to one must be
        /// repeated in the other.
        /// </summary>
        public static HomeTabClickProperties BuildHomeTabClickProperties(
            HomeTabClickOperationType operationType, int allCount, int onlineCount, int offlineCount)
        {
            var valueObj = new { all_count = allCount, online_count = onlineCount, offline_count = offlineCount };
            var valueStr = JsonConvert.SerializeObject(valueObj);
            return new HomeTabClickProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(operationType),
                Value = valueStr
            };
        }

        /// <summary>
        /// Tab clicks record no result or reason. sn defaults to an empty string for clicks made
        /// without a selected device, and both enums go through ToChineseString.
        /// </summary>
        public static DeviceTabClickProperties BuildDeviceTabClickProperties(
            DeviceTabClickOperationType operationType, DevicePageName pageName, string sn = "")
        {
            return new DeviceTabClickProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(operationType),
                PageName = OperationTypeConverter.ToChineseString(pageName),
                SnVar = sn
            };
        }
        #endregion

        #region 终端连接列表上报埋点属性构建
        /// <summary>
        /// 构建终端连接列表上报埋点属性
        /// </summary>
        /// <param name="onlineDeviceListJson">在线设备列表JSON字符串</param>
        /// <param name="offlineDeviceListJson">离线设备列表JSON字符串</param>
        /// <returns>终端连接列表上报埋点属性对象</returns>
        public static ConnectListProperties BuildConnectListProperties(string onlineDeviceListJson, string offlineDeviceListJson)
        {
            // Nothing is serialized here: the online list text is carried in SnVar and the offline
            // list text in Value, both exactly as passed in, so callers must supply already-built
            // JSON strings.
            return new ConnectListProperties
            {
                OperationTypeVar = OperationTypeConverter.ToChineseString(ConnectListOperationType.DeviceStatusReport),
                SnVar = onlineDeviceListJson,
                Value = offlineDeviceListJson
            };
        }
        #endregion
    }
}
