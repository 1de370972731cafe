/*
 * Finds an open window of a given type by walking the application's window list, returning the
 * first match (and logging its title) or null.
 */
using Brireria.Base.Log;
using System.Windows;

namespace Brireria.UI.Common
{    
    /// <summary>
    /// CurrentApplication所有方法一定要是共用的不要散落在业务层写。因为有继承线程，不要用Application.Current.Dispatcher
    /// </summary>
    public class CurrentApplication
    {
        public static T? GetExistingWindow<T>() where T : System.Windows.Window
        {
            //循环遍历每一个已经存在的窗口
            foreach (var win in Application.Current.Windows)
            {
                // Matches subclasses of T too, and returns on the first hit in list order.
                if (win is T window)
                {
                    NLogHelper.LogDebug("Find existing window:" + window.Title);
                    return window;
                }

            }
            return null;
        }
    }
}
