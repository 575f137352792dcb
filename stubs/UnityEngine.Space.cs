// Stand-in for the Unity engine (UnityEngine): vectors, colours and maths, transforms, orthographic cameras,
// and physics against box colliders. Not the engine: nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator N.Vector3(Vector3 v) { return new N.Vector3(v.x, v.y, v.z); }
        public static implicit operator Vector3(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white { get { return new Color(1, 1, 1); } }
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        /// <summary>
        /// Gives "#RRGGBB" in hex and leaves alpha out, unlike Unity, whose Color.ToString gives
        /// the four channels as "RGBA(...)" with decimals.
        /// </summary>
        public override string ToString() { return "#" + string.Concat(new[] { r, g, b }.Select(c => ((int)Math.Round(c * 255)).ToString("X2"))); }
    }

    public static class ColorUtility
    {
        // "#RRGGBB" or "#RRGGBBAA".
        public static bool TryParseHtmlString(string html, out Color color)
        {
            color = new Color();
            // Only the seven- and nine-character hex forms parse in this stub; Unity also accepts
            // the short "#RGB" and "#RGBA" forms and colour names such as "red".
            if (html == null || !html.StartsWith("#") || (html.Length != 7 && html.Length != 9) || !uint.TryParse(html.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out uint value))
            {
                return false;
            }
            if (html.Length == 7)
            {
                value = (value << 8) | 0xFF;
            }
            color = new Color((value >> 24) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
            return true;
        }
    }

    public static class Mathf
    {
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0, 1); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) { return min < max ? random.Next(min, max) : min; }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal N.Quaternion localRotation = N.Quaternion.Identity;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        // Keeps the local position, rotation and scale.
        public void SetParent(Transform newParent)
        {
            // Unity's one-argument SetParent, like its parent setter, keeps the world position and
            // changes the local values instead.
            if (parentTransform)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent)
            {
                newParent.children.Add(this);
            }
        }

        internal N.Matrix4x4 Matrix
        {
            get
            {
                N.Matrix4x4 local = N.Matrix4x4.CreateScale(localScale) * N.Matrix4x4.CreateFromQuaternion(localRotation) * N.Matrix4x4.CreateTranslation(localPosition);
                return parent ? local * parent.Matrix : local;
            }
        }

        N.Quaternion Rotation { get { return parent ? N.Quaternion.Concatenate(localRotation, parent.Rotation) : localRotation; } }

        public Vector3 position
        {
            get { return Matrix.Translation; }
            set
            {
                N.Matrix4x4 inverse = N.Matrix4x4.Identity;
                if (parent)
                {
                    N.Matrix4x4.Invert(parent.Matrix, out inverse);
                }
                localPosition = N.Vector3.Transform(value, inverse);
            }
        }

        public Vector3 localEulerAngles { set { localRotation = Euler(value); } }
        public Vector3 up { get { return N.Vector3.Transform(N.Vector3.UnitY, Rotation); } }
        public Vector3 right { get { return N.Vector3.Transform(N.Vector3.UnitX, Rotation); } }
        public Vector3 forward { get { return N.Vector3.Transform(N.Vector3.UnitZ, Rotation); } }

        // Turns by the angles in degrees: around the world's axes, or around its own.
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            // For a child whose parent is turned, World here turns around the parent's axes,
            // because the turn goes into the local rotation; Unity turns around the world's own
            // axes. Unity also lets the space default to Self, which this stub does not.
            localRotation = relativeTo == Space.World ? N.Quaternion.Concatenate(localRotation, Euler(eulers)) : N.Quaternion.Concatenate(Euler(eulers), localRotation);
        }

        static N.Quaternion Euler(Vector3 degrees)
        {
            const float radians = MathF.PI / 180;
            return N.Quaternion.CreateFromYawPitchRoll(degrees.y * radians, degrees.x * radians, degrees.z * radians);
        }

        internal void CopyFrom(Transform source)
        {
            localPosition = source.localPosition;
            localRotation = source.localRotation;
            localScale = source.localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    // An orthographic camera looking along its forward axis; the screen's centre is its position.
    public class Camera : Component
    {
        public float orthographicSize = 5;
        public Color backgroundColor;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (position.x / Screen.width * 2 - 1) * orthographicSize * aspect;
            float y = (position.y / Screen.height * 2 - 1) * orthographicSize;
            return new Ray(transform.position + transform.right * x + transform.up * y, transform.forward);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Ray ray = ScreenPointToRay(position);
            return ray.origin + ray.direction * position.z;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = N.Vector3.Normalize(direction); }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform { get { return collider.transform; } }
    }

    public class Collider : Component { }

    // A box of the given size around its object's centre, turned and scaled with its transform.
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }

        // The nearest collider along the ray; one that the ray starts inside is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            N.Vector3 unit = N.Vector3.Normalize(direction);
            foreach (BoxCollider box in Colliders())
            {
                N.Matrix4x4.Invert(box.transform.Matrix, out N.Matrix4x4 inverse);
                N.Vector3 o = N.Vector3.Transform(origin, inverse);
                N.Vector3 d = N.Vector3.TransformNormal(unit, inverse);
                float near = float.MinValue, far = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    float half = ((N.Vector3)box.size)[i] / 2;
                    if (Math.Abs(d[i]) < 1e-7f)
                    {
                        if (Math.Abs(o[i]) > half)
                        {
                            far = float.MinValue;
                        }
                        continue;
                    }
                    float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near >= 0 && near <= maxDistance && near < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { collider = box, distance = near };
                }
            }
            return hitInfo.collider;
        }

        // The colliders that the sphere touches, nearest first.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            // Unity's OverlapSphere promises no order for its result; the sorting by distance is
            // this stub's own.
            return Colliders().Select(box =>
            {
                N.Matrix4x4 matrix = box.transform.Matrix;
                N.Matrix4x4.Invert(matrix, out N.Matrix4x4 inverse);
                N.Vector3 half = (N.Vector3)box.size / 2;
                N.Vector3 closest = N.Vector3.Clamp(N.Vector3.Transform(position, inverse), -half, half);
                return (box, distance: N.Vector3.Distance(N.Vector3.Transform(closest, matrix), position));
            }).Where(b => b.distance <= radius).OrderBy(b => b.distance).Select(b => (Collider)b.box).ToArray();
        }

        static IEnumerable<BoxCollider> Colliders()
        {
            // Only BoxColliders are ever hit or found; a collider of any other kind takes no part
            // in Raycast or OverlapSphere.
            return Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider>()).Where(c => c.enabled && c.Alive);
        }
    }
}
