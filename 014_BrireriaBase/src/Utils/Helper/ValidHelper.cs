/*
 * Checks that a string is a full dotted four-part IPv4 address.
 */
using System;
using System.Net;

namespace Brireria.Base.Utils.Helper
{
    public static class ValidHelper
    {
        /// <summary>
        /// 校验Ip是否合法
        /// </summary>
        public static bool IsValidIPParam(string str)
        {
            if (str == null)
            {
                return false;
            }
            var items = str.Split(".");

            if (IPAddress.TryParse(str, out IPAddress? outIpAddress))
            {
                if (items.Count() != 4 || items[0] == "0")
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
