/*
 * Three load states: loading, success or error.
 */
namespace Brireria.UI.Common.View;

public enum LoadType
{
    Loading,
    Success,
    Error
}
