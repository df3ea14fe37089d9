/*
 * Phases of a camera shake: fading in, sustained, fading out and inactive.
 */
namespace EZCameraShake
{
	public enum CameraShakeState
	{
		FadingIn = 0,
		FadingOut = 1,
		Sustained = 2,
		Inactive = 3
	}
}
