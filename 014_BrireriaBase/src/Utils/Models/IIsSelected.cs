/*
 * Gives implementers a selection flag that callers can both read and set.
 */
namespace Brireria.Base.Utils.Models;

public interface IIsSelected
{
    /// <summary>
    /// 方便前端实现申请默认多选功能
    /// </summary>
    public bool IsSelected { get; set; }
}
