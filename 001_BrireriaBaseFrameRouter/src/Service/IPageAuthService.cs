using System.Threading.Tasks;
using Brireria.Base.FrameRouter.Attributes;

namespace Brireria.Base.FrameRouter.Service;

/// <summary>
/// 页面权限认证服务接口
/// <para>用于实现统一的页面权限认证逻辑</para>
/// <para>在NavigationRouter初始化时配置此服务，框架会在页面导航时自动调用认证逻辑</para>
/// </summary>
public interface IPageAuthService
{
    /// <summary>
    /// 页面权限认证处理
    /// <para>通过实现此方法进行页面权限逻辑处理</para>
    /// <para>框架会从页面的RequiresAuthAttribute特性中创建认证操作并调用此方法进行验证</para>
    /// </summary>
    /// <param name="authAction">用于权限认证的操作对象</param>
    /// <returns>认证验证是否通过，true表示允许访问，false表示拒绝访问</returns>
    Task<bool> OnAuthAction(IPageAuthAction authAction);
}
