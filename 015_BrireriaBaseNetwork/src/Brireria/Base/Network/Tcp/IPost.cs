namespace Brireria.Base.Network.Tcp
{
    /// <summary>
    /// A message pushed by the terminal, bound to a PostChannel by its what code.
    /// </summary>
    public interface IPost
    {
        BasePost BasePost { get; }

        bool IsResultInMain { get; }
    }
}
