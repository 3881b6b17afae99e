// Stand-in for the Unity engine: vectors, colours, random numbers, the camera and ray casts
// against box colliders, in plain C#.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Any axis other than 0 or 1 gives z in this stub, where Unity throws for indices outside
        /// 0 to 2.
        /// </summary>
        public float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;

        public Vector3 normalized
        {
            get
            {
                // A zero vector gives NaN components in this stub, where Unity returns the zero
                // vector.
                float length = (float)Math.Sqrt(x * x + y * y + z * z);
                return new Vector3(x / length, y / length, z / length);
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        // The upper bound is left out.
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);

        public static void InitState(int seed) => random = new System.Random(seed);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public class BoxCollider : Component
    {
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);
    }

    public static class Physics
    {
        // The nearest active box that the ray crosses, each a box of its size centred on its object.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            foreach (BoxCollider box in EngineHost.All<BoxCollider>().Where(b => b.gameObject.activeInHierarchy))
            {
                // Boxes stay axis-aligned and ignore rotation and scale, and a ray starting inside
                // a box hits it at distance 0, where Unity reports no hit for a collider
                // containing the origin.
                float enter = 0, exit = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    float low = box.transform.position[axis] - box.size[axis] / 2, high = low + box.size[axis];
                    float from = ray.origin[axis], step = ray.direction[axis];
                    if (step == 0)
                    {
                        exit = from < low || from > high ? -1 : exit;
                        continue;
                    }
                    float t1 = (low - from) / step, t2 = (high - from) / step;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    hitInfo.transform = box.transform;
                }
            }
            return hitInfo.transform != null;
        }
    }

    // A perspective camera looking along +z, with a vertical field of view of 60 degrees.
    public class Camera : Component
    {
        static readonly float tanHalfView = (float)Math.Tan(Math.PI / 6);

        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public static Camera main => EngineHost.All<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy);

        float PixelWidth => rect.width * Screen.width;
        float PixelHeight => rect.height * Screen.height;

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = ((position.x - rect.x * Screen.width) / PixelWidth * 2 - 1) * tanHalfView * PixelWidth / PixelHeight;
            float y = ((position.y - rect.y * Screen.height) / PixelHeight * 2 - 1) * tanHalfView;
            // The ray starts at the camera's position in this stub, where Unity starts it on the
            // near clip plane.
            return new Ray(transform.position, new Vector3(x, y, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float x = d.x / (d.z * tanHalfView * PixelWidth / PixelHeight), y = d.y / (d.z * tanHalfView);
            return new Vector3(rect.x * Screen.width + (x + 1) / 2 * PixelWidth, rect.y * Screen.height + (y + 1) / 2 * PixelHeight, d.z);
        }
    }
}
