using System.Threading.Tasks;

namespace Brireria.Base.FrameRouter.Service;

/// <summary>
/// 导航认证服务接口
/// <para>用于实现个性化的导航认证逻辑</para>
/// <para>允许重写导航时的认证验证过程，实现更灵活的认证策略</para>
/// </summary>
public interface INavigateAuthService
{
    /// <summary>
    /// 执行导航认证验证
    /// <para>在页面导航前调用此方法进行权限验证</para>
    /// </summary>
    /// <returns>认证结果，true表示通过认证允许导航，false表示认证失败阻止导航</returns>
    Task<bool> Auth();
}
