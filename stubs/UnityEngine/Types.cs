// Stand-in for the Unity engine (not Unity's code): vectors, colours, plain physics components, the
// camera and the assets that the game's scripts hold. Assets are data only: nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public float magnitude => System.MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * System.Math.Clamp(t, 0f, 1f);
        public override string ToString() => System.FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    /// <summary>Kept as Euler angles; nothing turns by it.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
        /// <summary>
        /// Prints each channel unrounded with invariant culture, unlike Unity, which formats Color
        /// with three decimals, so white prints here as RGBA(1, 1, 1, 1).
        /// </summary>
        public override string ToString() => System.FormattableString.Invariant($"RGBA({r}, {g}, {b}, {a})");
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126
    }

    /// <summary>Moved by Host's plain physics when not kinematic and unconstrained; mass 1, no spin.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force) => velocity += force * Time.deltaTime;

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (distance > 0f && distance < explosionRadius)
                velocity += away * (explosionForce * (1f - distance / explosionRadius) * Time.deltaTime / distance);
        }

        /// <summary>
        /// Empty body, so torque is dropped and the body never spins, whereas Unity's AddTorque
        /// changes the rigidbody's angular velocity.
        /// </summary>
        public void AddTorque(Vector3 torque)
        {
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    /// <summary>A box of size times the object's scale around its position; rotation is ignored.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal bool Overlaps(BoxCollider other)
        {
            var d = transform.position - other.transform.position;
            var extent = (Vector3.Scale(transform.lossyScale, size) + Vector3.Scale(other.transform.lossyScale, other.size)) * 0.5f;
            return System.Math.Abs(d.x) < extent.x && System.Math.Abs(d.y) < extent.y && System.Math.Abs(d.z) < extent.z;
        }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class Material
    {
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    /// <summary>
    /// An orthographic camera on a screen of width by height pixels, pixelsPerUnit pixels to a world
    /// unit, centred on the camera.
    /// </summary>
    public class Camera : Behaviour
    {
        public const int width = 800, height = 600;
        public const float pixelsPerUnit = 50f;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var eye = transform.position;
            return new Vector3(eye.x + (position.x - width / 2) / pixelsPerUnit, eye.y + (position.y - height / 2) / pixelsPerUnit, eye.z + position.z);
        }

        /// <summary>Host side: the screen pixel where a world point shows.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var eye = transform.position;
            return new Vector3((position.x - eye.x) * pixelsPerUnit + width / 2, (position.y - eye.y) * pixelsPerUnit + height / 2, position.z - eye.z);
        }
    }
}
