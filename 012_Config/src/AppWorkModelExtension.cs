/*
 * Gives each work mode a display label: Async, Local and Demo map to fixed Chinese names, and any
 * other value falls back to its enum name or number.
 */
namespace Config
{
    public static class AppWorkModelExtension
    {
        public static string GetAppWorkModelName(this AppWorkModel appWorkModel)
        {
            switch(appWorkModel)
            {
                case AppWorkModel.Async:
                    return "异步模式";
                case AppWorkModel.Local:
                    return "本机模式";
                case AppWorkModel.Demo:
                    return "演示模式";
                default:
                    return appWorkModel.ToString();
            }
        }
    }
}
