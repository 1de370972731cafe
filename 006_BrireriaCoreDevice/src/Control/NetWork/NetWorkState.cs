namespace brireria.Core.Device.Control.NetWork
{
}
