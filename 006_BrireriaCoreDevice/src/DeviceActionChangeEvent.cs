using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device
{
    // 定义一个委托，用于DeviceActionChanged事件的回调函数  
    public delegate void DeviceActionChangeCallback(string sn, DeviceAction deviceAction);

    // 定义一个委托，用于DeviceModelChanged事件的回调函数  
    public delegate void DeviceModelChangeCallback(DeviceModel deviceModel);

}
