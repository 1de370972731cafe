namespace Brireria.Base.Network.Http.Interface
{
    public delegate void HttpResponseCallback<T>(HttpResponseData<T> response);
}
