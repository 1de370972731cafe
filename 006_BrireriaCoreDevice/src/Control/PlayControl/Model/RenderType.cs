/*
 * Passed to SetRenderMode; implicit values are 0 for OpenGL and 1 for SurfaceView.
 */
namespace brireria.Core.Device.Control.PlayControl.Model
{
	public enum RenderType
	{
		OpenGL,
		SurfaceView
	}
}
