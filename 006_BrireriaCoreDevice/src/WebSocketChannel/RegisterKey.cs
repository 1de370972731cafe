/*
 * Immutable key with value equality over topic, serial number and tag.
 */
namespace Brireria.Core.Device.WebSocketChannel;

public class RegisterKey
{
    public string Topic { get; }

    public RegisterKey(string topic, string sn, string tag)
    {
        this.Topic = topic;
        this.SN = sn;
        this.Tag = tag;
    }

    public string SN { get; }

    public string Tag { get; }

    public override bool Equals(object? obj)
    {
        if (obj is RegisterKey other)
        {
            // The strings compare with ordinal ==, so keys that differ only in case are distinct.
            return Topic == other.Topic && SN == other.SN && Tag == other.Tag;
        }

        return false;
    }

    public override int GetHashCode()
    {
        // Hashes the same three fields that Equals compares, so equal keys land in one dictionary
        // slot.
        return HashCode.Combine(Topic, SN, Tag);
    }
}
