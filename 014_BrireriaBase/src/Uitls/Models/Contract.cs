/*
 * Defines the numeric codes used to build and read messages: WHAT_ codes pick the message kind,
 * ACTION_ codes the operation, TYPE_ codes a sub-kind, and SEQUENCE_ values a sequence slot. Every
 * member is const, so its value is copied into each referencing assembly at compile time, and a
 * changed value reaches other assemblies only after they are rebuilt. Constants are typed byte,
 * short or int. The type only limits the range, since byte holds 0 to 255, and comparisons against
 * wider fields still work through implicit widening.
 */
namespace Brireria.Base.Uitls.Models
{
    public sealed class Contract
    {
        //公共
        public const short SEQUENCE_HEART_BEAT = 0;

        /// <summary>
        /// WHAT_LOGIN shares the value 0 with SEQUENCE_HEART_BEAT, so the number alone does not
        /// tell which family a value belongs to.
        /// </summary>
        public const short WHAT_LOGIN = 0;
        public const short WHAT_VERSION = 1;
        public const short WHAT_FILE = 2;
        public const short WHAT_HEART_BEAT = 3;
        public const short WHAT_PACKAGE_MANAGER = 4;

        public const short WHAT_UPDATE = 12;
        public const short WHAT_TIME_ZONE = 16;
        public const short WHAT_WIFI_AP = 17;
        public const short WHAT_ACCOUNT = 18;

        public const short WHAT_WIFI = 19;
        public const short WHAT_DISPLAY_TEST = 20;
        public const short WHAT_SCREEN_USER_INFO = 21;
        public const short WHAT_SYS_ADVANCED = 22;
        /// <summary>
        /// 129 equals 0x81, the same value as WHAT_PLAYNORMAL in the type region.
        /// </summary>
        public const short WHAT_CHECK_PLAY = 129;


        //添加截图请求
        public const short WHAT_SCREEN_SHOT = 23;
        public const short WHAT_SCREEN_BRIGHTNESS = 24;

        //设置屏幕色温
        public const short WHAT_COLOR_TEMPERATURE = 25;

        //设置环境光亮度
        public const short WHAT_ENV_BRIGHTNESS = 26;

        //设置专业属性
        public const short WHAT_SCREEN_ATTRIBUTE = 27;

        public const short WHAT_SCREEN_COLOR_DIFF = 28;

        //设置屏幕温控状态
        public const short WHAT_SCREEN_UNIT_TEMP = 29;

        public const short WHAT_PLAYLIST = 30;

        public const short WHAT_SCREEN_POWER = 31;

        public const short WHAT_PLAYER_BINDING = 32;

        public const short WHAT_MONITOR = 33;

        /// <summary>
        /// From here several WHAT_ codes are declared as byte instead of short; their values still
        /// fit, and a byte constant compares with a short code without a cast.
        /// </summary>
        public const byte WHAT_ETHERNET = 34;

        public const byte WHAT_MOBILE_NETWORK = 35;

        public const byte WHAT_PICKER_RECEIVER = 36;

        public const byte WHAT_ICARE_CONFIG = 37;

        public const byte WHAT_VOLUME = 38;

        public const byte WHAT_VIDEO_CONTROL = 39;

        public const byte WHAT_ETHERNET_TYPE = 47;

        public const short WHAT_DIAGNOSE = 48;

        public const byte WHAT_FUNC_TEST = 49;
        public const byte WHAT_NET_TIMING = 50;

        public const byte WHAT_FONT = 51;

        public const byte WHAT_LOG = 53;

        public const byte WHAT_PAYCONFIG = 64;

        public const byte WHAT_TASK_ARRAY = 0x99;//插播控制

        /// <summary>
        /// 0x46 is 70, and 0x38 below is 56; hex and decimal literals are mixed, so convert them
        /// before checking for clashes.
        /// </summary>
        public const byte WHAT_LORA = 0x46;

        public const byte WHAT_PRODUCT_DEVICE = 0x38;

        public const short WHAT_RELAY_POWER = 0x52;

        public const short WHAT_ZIP_RUNNING_LOG = 89;

        public const byte WHAT_SERVICE_MANAGER = 0x63;

        public const byte WHAT_PREVIEW_CONFIG = 102;

        /// <summary>
        /// 0x67 is 103, between WHAT_PREVIEW_CONFIG (102) and WHAT_GLOBAL_SPOTS_CONTROL (105).
        /// </summary>
        public const byte WHAT_GLOBAL_SPOTS_PLAYLIST = 0x67;

        public const byte WHAT_GLOBAL_SPOTS_CONTROL = 105;

        public const byte WHAT_NETWORK_POWER = 107;

        public const byte WHAT_FUNCTION = 66;

        public const byte WHAT_AUTOSPLICE = 73;
        //#性能监控

        public const short WHAT_PERFORMANCE_CPU_USAGE = 257;

        /// <summary>
        /// The performance codes run from 257 to 259, beyond byte range, so they need short or
        /// wider.
        /// </summary>
        public const short WHAT_PERFORMANCE_CPU_TEMPERATURE = 258;

        public const short WHAT_PERFORMANCE_CPU_MEM_USAGE = 259;

        //#输出日志
        public const short WHAT_RUNNING_LOG = 513;

        /// <summary>
        /// SEQUENCE_RUNNINGLOG and SEQUENCE_PERFORMANCE both equal 48, the same number as
        /// WHAT_DIAGNOSE, so a sequence value of 48 alone does not say which of the two is meant.
        /// </summary>
        public const short SEQUENCE_RUNNINGLOG = 48;

        public const short SEQUENCE_PERFORMANCE = 48;

        public const short WHAT_WIFI_STATE_CHANGE = 769;

        #region action
        /// <summary>
        /// Action codes run from 1 to 21 with no 14, plus ACTION_NOT_USED at 0 and the two _EX
        /// codes at 33 and 34.
        /// </summary>
        public const byte ACTION_MODIFY = 1;

        public const byte ACTION_ADD = 2;

        public const byte ACTION_DELETE = 3;

        public const byte ACTION_SET = 4;

        public const byte ACTION_GET = 5;

        public const byte ACTION_OPEN = 6;

        public const byte ACTION_CLOSE = 7;

        public const byte ACTION_UPDATE = 8;

        public const byte ACTION_START = 9;

        public const byte ACTION_RESUME = 10;

        public const byte ACTION_STOP = 11;

        public const byte ACTION_PAUSE = 12;

        public const byte ACTION_END = 13;

        public const byte ACTION_NOTIFY = 15;

        public const byte ACTION_CONFIRM = 16;

        public const byte ACTION_CANCEL = 17;

        public const byte ACTION_RENAME = 18;

        public const byte ACTION_VERIFY = 19;

        public const byte ACTION_SHOW = 20;
        public const byte ACTION_CREATE = 21;

        /// <summary>
        /// Zero, the default value of an uninitialised byte, is named here as no action.
        /// </summary>
        public const byte ACTION_NOT_USED = 0;

        public const byte ACTION_SET_EX = 33;

        public const byte ACTION_GET_EX = 34;
        #endregion

        #region type
        /// <summary>
        /// WHAT_PLAYNORMAL is 0x81 = 129, equal to WHAT_CHECK_PLAY; ACTION_PLAYNORMAL 0b101 is 5,
        /// equal to ACTION_GET.
        /// </summary>
        public const byte WHAT_PLAYNORMAL = 0x81;
        public const byte ACTION_PLAYNORMAL = 0b101;
        /// <summary>
        /// Binary literals: 0b10 is 2 and 0b11 is 3.
        /// </summary>
        public const byte TYPE_PLAYNORMAL = 0b10;
        public const byte TYPE_PLAYNORMALLIST = 0b11;


        /// <summary>
        /// TYPE_ codes are reused across groups; for example, TYPE_STATE and TYPE_MANUAL are both
        /// 1. A TYPE_ number therefore cannot be mapped back to one name without knowing its group.
        /// </summary>
        public const byte TYPE_STATE = 1;

        public const byte TYPE_MANUAL = 1;

        public const byte TYPE_POLICY = 2;

        public const byte TYPE_MODE = 3;


        /// <summary>
        /// 2, shared with TYPE_POLICY and several later TYPE_ codes.
        /// </summary>
        public const byte TYPE_RUNNING_LOG = 2;


        //#WIFI

        public const byte TYPE_ENABLED = 1;

        public const byte TYPE_FORGET = 2;

        public const byte TYPE_CONNECT = 3;

        public const byte TYPE_DISCONNECT = 4;

        public const byte TYPE_SCANRESULT = 5;

        public const byte TYPE_CHANNEL = 6;

        public const byte TYPE_ADD = 7;

        /// <summary>
        /// 4, the same value as TYPE_DISCONNECT in this WiFi group.
        /// </summary>
        public const byte TYPE_WIFI_IP_CONFIG = 4;

        //#wifi_ap

        public const byte TYPE_CONFIGURATION = 1;

        public const byte TYPE_EXISTED = 2;
        //#4G

        public const byte TYPE_APN = 3;
        //飞行模式，可用来重启Modem
        public const byte TYPE_AIRPLANE_MODE = 4;

        public const byte TYPE_4G_STATUS = 5;

        public const byte TYPE_4G_LOG_PATH = 6;

        public const byte TYPE_POWER_REBOOT = 7;

        public const byte TYPE_MODULE_STATUS = 8;


        //#Service
        public const byte TYPE_SERVICE_STATE = 1;

        public const byte TYPE_START_SERVICE = 2;

        public const byte TYPE_STOP_SERVICE = 3;

        //#file_selector
        public const byte TYPE_PICKER = 1;



        //#Update

        public const byte TYPE_MD5 = 1;

        /// <summary>
        /// TYPEONE to TYPETHREE are 1, 2 and 3 written in binary.
        /// </summary>
        public const byte TYPEONE = 0b1;
        public const byte TYPETWO = 0b10;
        public const byte TYPETHREE = 0b11;

        public const byte TYPE_STATUS = 0x04;

        /// <summary>
        /// A WHAT_ code placed among the TYPE_ codes; 111 is used nowhere else here.
        /// </summary>
        public const byte WHAT_DIsplayInfo = 111;

        public const byte TYPECalrano = 3;

        public const byte TYPE_CARE = 5;

        //#屏幕操作
        //screen_ctrl
        public const byte TYPE_REBOOT = 1;

        public const byte TYPE_RESET = 2;

        public const byte TYPE_REBOOT_WIPE_USERDATA = 3;

        public const byte TYPE_HDMI_OUTPUT = 4;

        public const byte TYPE_CLEAR_ALL_MEDIAS = 5;

        public const byte TYPE_CLEAR_SOME_MEDIAS = 17;

        //#usb Mode
        public const byte TYPE_OTG_USB_MODE = 6;

        //#分辨率信息上报
        public const byte TYPE_CURRENT_RESOLUTION = 7;

        /// <summary>
        /// 7, the same as TYPE_CURRENT_RESOLUTION just above.
        /// </summary>
        public const byte TYPE_CURRENT_SOUTHMODE = 7;

        public const byte TYPE_SUPPORTED_RESOLUTION = 8;

        public const byte TYPE_CUSTOM_RESOLUTION = 16;

        public const byte TYPE_RECCUSTOM_RESOLUTION = 4;

        public const byte TYPE_POWER_ON_OFF = 23;

        public const byte TYPE_RESET_LOAD = 24;

        //发送WIFI
        public const byte REPORT_TYPE_CONNECTED = 1;

        public const byte REPORT_TYPE_FAILED = 2;

        public const byte REPORT_TYPE_SCAN_RESULT = 3;


        public const byte TYPE_INSTALLED_PACKAGEINFOS = 1; //有权限的包信息

        public const byte TYPE_RUNNING_PACKAGEINFOS = 6; //正在运行的APK包

        public const byte TYPE_THIRD_PACKAGEINFOS = 7;

        public const byte TYPE_PACKAGE_NETWORK_PERMISSION = 8;

        public const byte TYPE_FIREWARE = 2;

        public const byte TYPE_RUN_PACKAGE = 9;

        public const byte TYPE_FIREMENORY = 3;


        public const byte TYPE_VIDEO_CONTROL = 1;

        public const byte TYPE_EDID = 2;

        public const byte TYPE_RECRESOLUTION = 6;

        //#novastar_receiver_card
        public const int TYPE_SCREEN_ATTR = 1;
        /// <summary>
        /// This group is typed int, but as constants within byte range they can still be assigned
        /// to a byte without a cast.
        /// </summary>
        public const int TYPE_SCREEN_PROPERTY = 2;
        public const int TYPE_SCREEN_SUPPORTED_BOX_MODELS = 3;
        public const int TYPE_TYPE_RECV_CRAD_FILE = 4;


        //#sync_play
        public const byte TYPE_SYNC_PLAY = 11;
        public const byte TYPE_CHECK_PLAY = 1;
        /// <summary>
        /// The same values 1, 2 and 3 as TYPEONE to TYPETHREE, but typed int.
        /// </summary>
        public const int PlaySolution_TYPEONE = 0b1;
        public const int PlaySolution_TYPETWO = 0b10;
        public const int PlaySolution_TYPETHREE = 0b11;

        public const int TYPE_CPU_USAGE = 1;

        public const int TYPE_CPU_TEMP = 2;

        public const int TYPE_AVAILABLE_MEMORY = 3;

        public const int TYPE_MONITOR_DISKSIZE = 4;

        //# 容器管控 tyep
        public const int TYPE_GET_PATH = 0;

        public const int TYPE_GET_FONT = 1;

        public const int TYPE_UPDATE_FONT = 2;

        public const int TYPE_INSTALL_PACKAGE = 3;

        public const int TYPE_UNINSTALL_PACKAGE = 4;

        public const int TYPE_FORCE_STOP_PACKAGE = 5;

        /// <summary>
        /// TYPE_TIME_INFO restarts at 0, like TYPE_GET_PATH above and TYPE_IsLoraExist below.
        /// </summary>
        public const int TYPE_TIME_INFO = 0;

        public const int TYPE_DAYLIGHT = 1;

        public const int TYPE_IsLoraExist = 0;

        public const int TYPE_FUNCTIONLISTCONFIG = 1;

        /// <summary>
        /// 0b1000 is 8, and 0b111 below is 7.
        /// </summary>
        public const int TYPE_MONITOR_ONE_CARD_INFO = 0b1000;

        public const int TYPE_MONITOR_CARD_COUNT_INFO = 0b111;

        public const byte TYPE_485Occupied= 3;
        //#diagnose
        public const int WHAT_GETAUTHORIZATION = 0x18;


        public const int TYPE_GETAUTHORIZATION = 0b1;
        /// <summary>
        /// 0x18 is 24, the same value as WHAT_GETAUTHORIZATION above and as WHAT_SCREEN_BRIGHTNESS.
        /// </summary>
        public const int ACTION_GETAUTHORIZATION = 0x18;
        /// <summary>
        /// 0x19 is 25, equal to WHAT_COLOR_TEMPERATURE; 0x17 below is 23, equal to
        /// WHAT_SCREEN_SHOT.
        /// </summary>
        public const int WHAT_GETHARDWARE = 0x19;
        public const int WHAT_GETLSSUEDAUTHORIZED = 0x17;
        
        /// <summary>
        /// 0x16 is 22, equal to WHAT_SYS_ADVANCED.
        /// </summary>
        public const int TYPE_SRDB= 0x16;

        #endregion
    }
}
