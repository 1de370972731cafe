/*
 * A lazily created singleton that keeps MD5 strings keyed by path in a SharePreference store named
 * "md5Storage", with each method forwarding straight to that store.
 */
using System.Security.Policy;
using System.Security.Principal;
using Brireria.Base.Utils.Helper;

namespace Brireria.Base.Uitls;

public class Md5StorageHelper
{
    private readonly SharePreference _sp;

    private static Md5StorageHelper _instance;

    
    private Md5StorageHelper()
    {
         _sp = SharePreference.GetInstance("md5Storage");
    }


    public static Md5StorageHelper Instance => _instance ??= new Md5StorageHelper();

    public void SaveMd5(string path, string md5)
    {
        _sp.SetValue(path, md5);
    }

    public string GetMd5(string path)
    {
        return _sp.GetValue(path);
    }

    public bool TryGetMd5(string path, out string value)
    {
        // The ! only silences nullable warnings; value is whatever the store's TryGetValue
        // outputs.
        return _sp.TryGetValue(path, out value!);
    }
}
