/*
 * Turns one dynamically typed device record from the old data store into a new DeviceModel. It
 * returns true only when every field converts, and any exception is logged and reported as false.
 */
using brireria.Core.Device.Model.Device;
using System;

namespace Brireria.Bll.OldVersionUpgrade
{
    public static partial class OldDbDataConvertToNew
    {
        public static bool ConvertToDeviceModel(dynamic oldDeviceModel, bool isRemeberPassword, out DeviceModel deviceModel)
        {
            // Assigned before the try so the caller always gets an instance, even when false is
            // returned.
            deviceModel = new DeviceModel();
            try
            {
                // A blank or missing serial rejects the record without throwing.
                if (string.IsNullOrWhiteSpace(oldDeviceModel.Sn))
                {
                    return false;
                }
                deviceModel.Sn = oldDeviceModel.Sn.ToString();
                deviceModel.AliasName = oldDeviceModel.Alias.ToString();
                deviceModel.IpAddress = oldDeviceModel.Ip.ToString();
                // A value that cannot convert to an integer throws and ends in the catch below.
                deviceModel.DisplayWidth = Convert.ToInt32(oldDeviceModel.Width);
                deviceModel.DisplayHeight = Convert.ToInt32(oldDeviceModel.Height);
                deviceModel.user = oldDeviceModel.User.ToString();
                // Only Passwd and ProductName tolerate null; ToString on any other null member
                // throws and is caught.
                deviceModel.Password = oldDeviceModel.Passwd == null ? null : oldDeviceModel.Passwd.ToString();
                deviceModel.TcpPort = Convert.ToInt32(oldDeviceModel.BusinessPort);
                deviceModel.Key = oldDeviceModel.Key.ToString();
                deviceModel.SyssetFtpPort = Convert.ToInt32(oldDeviceModel.SyssetFtpPort);
                deviceModel.SyssetTcpPort = Convert.ToInt32(oldDeviceModel.SyssetTcpPort);
                deviceModel.FtpPort = Convert.ToInt32(oldDeviceModel.FtpPort);
                deviceModel.ModelId = Convert.ToInt32(oldDeviceModel.ModuleId);
                deviceModel.ProductName = oldDeviceModel?.ProductName != null ? oldDeviceModel.ProductName.ToString() : string.Empty;
                // AutoLogin comes from the caller's flag, not from the record.
                deviceModel.AutoLogin = isRemeberPassword;
                return true;
            }
            catch (Exception ex)
            {
                // Sn in the message is empty unless the failure came after it was copied.
                Brireria.Base.Log.NLogHelper.LogError(Brireria.Base.Log.LogModuleType.Main, "ConvertToDeviceModel " + deviceModel.Sn, ex);
                return false;
            }
        }
    }
}
