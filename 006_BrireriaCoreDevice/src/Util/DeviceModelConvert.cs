/*
 * Maps devices among three shapes: DeviceModel, the DeviceModelEntity persisted in the database,
 * and SearchResultDeviceModel. The two database directions copy the same set of fields, except
 * that the model's ScreenWidth and ScreenHeight correspond to the entity's Width and Height. A
 * search result becomes a DeviceModel carrying the caller's IP address, its IpBeans and
 * DeviceType.CommonDevice. In that conversion, a MaxWidth below 1 is replaced by a value looked up
 * in ProductModelsDataHelper's product list, falling back to 4096.
 */
using Brireria.Base.Log;
using brireria.Core.Device.DAL.DBModel;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.Util;

namespace brireria.Core.Device.Util
{
    /// <summary>
    /// Internal, so these mappings are reachable only from within this assembly.
    /// </summary>
    internal static class DeviceModelConvert
    {
        /// <summary>
        /// Copies model fields into a new entity one to one; IpBeans is not among the copied
        /// fields, so it does not reach the database through this path.
        /// </summary>
        internal static DeviceModelEntity DeviceModelToDB(this DeviceModel deviceModel)
        {
            return new DeviceModelEntity
            {
                ProductName = deviceModel.ProductName,
                Platform = deviceModel.Platform,
                Sn = deviceModel.Sn,
                DisplayWidth = deviceModel.DisplayWidth,
                DisplayHeight = deviceModel.DisplayHeight,
                Width = deviceModel.ScreenWidth,
                Height = deviceModel.ScreenHeight,
                MaxWidth = deviceModel.MaxWidth,
                AliasName = deviceModel.AliasName,
                Key = deviceModel.Key,
                FtpPort = deviceModel.FtpPort,
                TcpPort = deviceModel.TcpPort,
                SyssetFtpPort = deviceModel.SyssetFtpPort,
                SyssetTcpPort = deviceModel.SyssetTcpPort,
                TerminalEntrancePortHttps = deviceModel.TerminalEntrancePortHttps,
                TerminalEntrancePortWebSocket = deviceModel.TerminalEntrancePortWebSocket,
                ModelId = deviceModel.ModelId,
                Privacy = deviceModel.Privacy,
                IpAddress = deviceModel.IpAddress,
                IsAppointIp = deviceModel.IsAppointIp,
                OrderIndex = deviceModel.OrderIndex,
                Password = deviceModel.Password,
                Token = deviceModel.Token,
                DeviceGroupId = deviceModel.DeviceGroupId,
                AutoLogin = deviceModel.AutoLogin,
                DeviceType = deviceModel.DeviceType,
            };
        }

        /// <summary>
        /// Same mapping as the single-device overload, projected with LINQ; output order and count
        /// match the input, and a null list throws ArgumentNullException from Select.
        /// </summary>
        internal static List<DeviceModelEntity> DeviceModelToDB(this List<DeviceModel> deviceModels)
        {
            return deviceModels.Select(deviceModel => new DeviceModelEntity
            {
                ProductName = deviceModel.ProductName,
                Platform = deviceModel.Platform,
                Sn = deviceModel.Sn,
                DisplayWidth = deviceModel.DisplayWidth,
                DisplayHeight = deviceModel.DisplayHeight,
                Width = deviceModel.ScreenWidth,
                Height = deviceModel.ScreenHeight,
                MaxWidth = deviceModel.MaxWidth,
                AliasName = deviceModel.AliasName,
                Key = deviceModel.Key,
                FtpPort = deviceModel.FtpPort,
                TcpPort = deviceModel.TcpPort,
                SyssetFtpPort = deviceModel.SyssetFtpPort,
                SyssetTcpPort = deviceModel.SyssetTcpPort,
                TerminalEntrancePortHttps = deviceModel.TerminalEntrancePortHttps,
                TerminalEntrancePortWebSocket = deviceModel.TerminalEntrancePortWebSocket,
                ModelId = deviceModel.ModelId,
                Privacy = deviceModel.Privacy,
                IpAddress = deviceModel.IpAddress,
                IsAppointIp = deviceModel.IsAppointIp,
                OrderIndex = deviceModel.OrderIndex,
                Password = deviceModel.Password,
                Token = deviceModel.Token,
                DeviceGroupId = deviceModel.DeviceGroupId,
                AutoLogin = deviceModel.AutoLogin,
                DeviceType = deviceModel.DeviceType,
            }).ToList();
        }

        /// <summary>
        /// Reverse of DeviceModelToDB: entity Width and Height fill ScreenWidth and ScreenHeight,
        /// and every other copied field keeps its name. Unlike the other converters, this is a
        /// plain static method, not an extension.
        /// </summary>
        internal static DeviceModel DeviceModelByDB(DeviceModelEntity deviceModel)
        {
            return new DeviceModel
            {
                ProductName = deviceModel.ProductName,
                Platform = deviceModel.Platform,
                Sn = deviceModel.Sn,
                ScreenWidth = deviceModel.Width,
                ScreenHeight = deviceModel.Height,
                DisplayWidth = deviceModel.DisplayWidth,
                DisplayHeight = deviceModel.DisplayHeight,
                MaxWidth = deviceModel.MaxWidth,
                AliasName = deviceModel.AliasName,
                Key = deviceModel.Key,
                FtpPort = deviceModel.FtpPort,
                TcpPort = deviceModel.TcpPort,
                SyssetFtpPort = deviceModel.SyssetFtpPort,
                SyssetTcpPort = deviceModel.SyssetTcpPort,
                TerminalEntrancePortHttps = deviceModel.TerminalEntrancePortHttps,
                TerminalEntrancePortWebSocket = deviceModel.TerminalEntrancePortWebSocket,
                ModelId = deviceModel.ModelId,
                Privacy = deviceModel.Privacy,
                IpAddress = deviceModel.IpAddress,
                IsAppointIp = deviceModel.IsAppointIp,
                OrderIndex = deviceModel.OrderIndex,
                Password = deviceModel.Password,
                Token = deviceModel.Token,
                DeviceGroupId = deviceModel.DeviceGroupId,
                AutoLogin = deviceModel.AutoLogin,
                DeviceType = deviceModel.DeviceType,
            };
        }

        internal static DeviceModel DeviceModelBySearch(SearchResultDeviceModel deviceModel, string ipAddress)
        {
            // A maxWidth of 0 or less counts as unknown; for example, 0 triggers the product-list
            // lookup, while 1920 is kept as is.
            int maxWidth = deviceModel.maxWidth;
            if (maxWidth < 1)
            {
                maxWidth = GetDefaultMaxWidth(deviceModel.productName);
            }
            
            // Search width and height fill DisplayWidth and DisplayHeight. ScreenWidth,
            // ScreenHeight, Password, Token, DeviceGroupId, OrderIndex, AutoLogin and IsAppointIp
            // are not set here.
            return new DeviceModel
            {
                ProductName = deviceModel.productName,
                Platform = deviceModel.platform,
                Sn = deviceModel.sn,
                DisplayWidth = deviceModel.width,
                DisplayHeight = deviceModel.height,
                MaxWidth = maxWidth,
                AliasName = deviceModel.aliasName,
                Key = deviceModel.key,
                FtpPort = deviceModel.ftpPort,
                TcpPort = deviceModel.tcpPort,
                SyssetFtpPort = deviceModel.syssetFtpPort,
                SyssetTcpPort = deviceModel.syssetTcpPort,
                TerminalEntrancePortHttps = deviceModel.terminalEntrancePortHttps,
                TerminalEntrancePortWebSocket = deviceModel.terminalEntrancePortWebSocket,
                ModelId = deviceModel.modelId,
                Privacy = deviceModel.privacy,
                IpAddress = ipAddress,
                IpBeans = deviceModel.ipBeans,
                DeviceType = DeviceType.CommonDevice,
            };
        }

        /// <summary>
        /// 获取默认的产品规格
        /// </summary>
        /// <param name="productName"></param>
        /// <returns></returns>
        private static int GetDefaultMaxWidth(string productName)
        {
            var productModelDataList = ProductModelsDataHelper.GetProductModelsDataList();
            // Takes the first product whose ProductName or SmallModelName contains the given name
            // as a substring, so a short name can match a longer entry, and list order decides
            // between several matches.
            var productModelData = productModelDataList.FirstOrDefault(x => x.ProductName.Contains(productName) || x.SmallModelName.Contains(productName));
            // No matching product gives the 4096 fallback.
            if (productModelData == null)
            {
                return 4096;
            }
            try
            {
                // MaxWidth is held as a string. Text that does not parse as an int, such as an
                // empty value, also falls back to 4096, and a parsed 0 is mapped to 4096, so
                // callers never get 0 from this path.
                if(int.TryParse(productModelData.MaxWidth, out var maxWidth))
                {
                    return maxWidth == 0 ? 4096 : maxWidth;
                }
                return 4096;
            }
            catch (Exception e)
            {
                // Any exception inside the parse block is logged under the Device module with the
                // product name before the fallback is returned.
                NLogHelper.LogError(LogModuleType.Device,$"获取产品型号{productName}的规格信息失败", e);
                return 4096;
            }
        }
    }
}
