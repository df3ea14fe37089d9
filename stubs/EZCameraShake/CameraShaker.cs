// Small working replacement for the camera-shake plug-in (not its code): only Instance and ShakeOnce,
// which AxeController calls. It shakes the position of the camera it sits on.
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        public CameraShakeState State = CameraShakeState.Inactive;
        Vector3 rest;
        float magnitude, roughness, fadeIn, fadeOut, elapsed;

        void Start()
        {
            Instance = this;
        }

        /// <summary>
        /// Shakes by up to a tenth of magnitude units, roughness times a second, fading in and then
        /// out; the camera is back at rest once the state is Inactive.
        /// </summary>
        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            if (State == CameraShakeState.Inactive)
            {
                rest = transform.localPosition;
            }
            this.magnitude = magnitude;
            this.roughness = roughness;
            fadeIn = fadeInTime;
            fadeOut = fadeOutTime;
            elapsed = 0f;
            State = fadeIn > 0f ? CameraShakeState.FadingIn : CameraShakeState.FadingOut;
        }

        void Update()
        {
            if (State == CameraShakeState.Inactive)
            {
                return;
            }
            elapsed += Time.deltaTime;
            float strength = elapsed < fadeIn ? elapsed / fadeIn : 1f - (elapsed - fadeIn) / fadeOut;
            State = elapsed < fadeIn ? CameraShakeState.FadingIn : strength > 0f ? CameraShakeState.FadingOut : CameraShakeState.Inactive;
            float phase = elapsed * roughness * 2f * System.MathF.PI;
            var offset = new Vector3(System.MathF.Sin(phase), System.MathF.Cos(phase * 1.3f), 0f) * (magnitude * 0.1f * strength);
            transform.localPosition = State == CameraShakeState.Inactive ? rest : rest + offset;
        }
    }
}
