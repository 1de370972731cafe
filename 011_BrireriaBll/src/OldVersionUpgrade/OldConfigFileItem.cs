/*
 * Pairs one string key with one string value, both nullable.
 */
namespace Brireria.Bll.OldVersionUpgrade
{
    public class OldConfigFileItem
    {
        public string ItemNameKey { get; set; }

        public string ItemValue { get; set; }
    }
}
