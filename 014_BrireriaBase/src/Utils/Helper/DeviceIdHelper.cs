/*
 * Returns a per-machine key. It is read first from a shared preference file; if it is absent or
 * blank, it is created once and written back, so later reads return the same value.
 */
using System;
using DeviceId;

namespace Brireria.Base.Utils.Helper
{
    public static class DeviceIdHelper
    {
        /// <summary>
        /// 获取设备唯一码 由规则生成 显示时需要转换成string
        /// </summary>
        public static string UserKey
        {
            get
            {
                string result = SharePreference.GetInstance("EvtavoSharePreference.json")
                    .GetValue("UserKey");
                if (!string.IsNullOrWhiteSpace(result))
                {
                    return result;
                }
                result = new DeviceIdManager().GetDeviceId();
                // A null device id falls back to a random GUID, which is then stored like any
                // other key.
                if (result == null)
                {
                    result = Guid.NewGuid().ToString();
                }
                SharePreference.GetInstance("EvtavoSharePreference.json")
                    .SetValue("UserKey", result);
                return result;
            }
        }
    }
}
