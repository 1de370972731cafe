/*
 * Two platform kinds with implicit values: ThirdParty_PlatForm 0, Nova_PlatForm 1.
 */
namespace brireria.Core.Device.Control.NetWork
{
	public enum PlatFormType
	{
		ThirdParty_PlatForm,
		Nova_PlatForm
	}
}
