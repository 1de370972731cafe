using System;
using System.Threading.Tasks;

namespace Brireria.Base.FrameRouter.Attributes;

/// <summary>
/// 权限认证特性（应用于页面类）
/// <para>用于标记需要权限认证的页面</para>
/// <para>只有在Router上注册IPageAuthService的话，会在当前类上取数据的值来验证</para>
/// <example>
/// <code>
/// [RequiresAuth(typeof(PageAuthAction))]
/// public partial class Page1 : RouterPage
/// {
/// }
/// </code>
/// </example>
/// </summary>
/// <param name="authClassType">页面权限认证的类型</param>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class RequiresAuthAttribute : Attribute
{
    /// <summary>
    /// 实现了IPageAuthAction的类型
    /// </summary>
    public Type AuthClassType { get; }

    /// <summary>
    /// RequiresAuthAttribute构造函数
    /// </summary>
    /// <param name="authClassType">页面权限认证的类型</param>
    /// <exception cref="ArgumentException">authClassType不是实现IPageAuthAction的类型</exception>
    public RequiresAuthAttribute(Type authClassType)
    {
        // This check runs when the attribute is read through reflection, so a wrong type surfaces
        // as ArgumentException from GetCustomAttributes during navigation.
        if (!typeof(IPageAuthAction).IsAssignableFrom(authClassType))
        {
            throw new ArgumentException("authClassType must be a class that implements IPageAuthAction");
        }

        // The type is instantiated by the router with Activator, so it needs a public
        // parameterless constructor.
        AuthClassType = authClassType;
    }
}

/// <summary>
/// 页面权限认证接口
/// <para>所有用于页面权限控制的认证类型都必须实现此接口</para>
/// </summary>
public interface IPageAuthAction
{
    /// <summary>
    /// 验证用户权限
    /// </summary>
    /// <param name="userName">用户名</param>
    /// <param name="password">密码</param>
    /// <returns>验证结果，true表示通过认证，false表示未通过认证</returns>
    Task<bool> Auth(string userName, string password);
}
