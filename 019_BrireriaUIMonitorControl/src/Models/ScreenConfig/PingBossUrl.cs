/*
 * Holds two string constants, one per language name, for a download endpoint; being const, their
 * values are compiled into any code that references them.
 */
namespace Brireria.UI.MonitorControl.Models.ScreenConfig
{
    public class PingBossUrl
    {
        //更新包下载地址
        public const string ZH_CN_Url = "https://www.updates-cn.example/backend/lct-api/wholesales/base-info";
        public const string EN_Url = "https://us.updates-global.example/gateway/apis?api=djEvY2FyZTIwd2ViLWJhY2tlbmQvYXBpL2xjdC1hcGkvd2hvbGVzYWxlcy9iYXNlLWluZm8vb3ZlcnNlYT9pc0Zpcm13YXJlUGFja2FnZT0x";

    }
}
