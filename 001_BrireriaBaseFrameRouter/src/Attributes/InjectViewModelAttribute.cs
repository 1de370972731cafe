using System;

namespace Brireria.Base.FrameRouter.Attributes;

/// <summary>
/// 视图模型注入特性（应用于页面类）
/// <para>用于标记页面类并指定其对应的视图模型类型</para>
/// <para>框架会自动将视图模型注入到页面的DataContext中</para>
/// <example>
/// <code>
/// [InjectViewModel(typeof(MyViewModel))]
/// public partial class MyPage : RouterPage
/// {
///     // ...
/// }
/// </code>
/// </example>
/// </summary>
/// <param name="viewModelType">视图模型类型</param>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class InjectViewModel(Type viewModelType) : Attribute
{
    /// <summary>
    /// 视图模型类型
    /// </summary>
    public Type ViewModelType { get; } = viewModelType;
}
