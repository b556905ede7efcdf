// Stand-in for the UnityEngine engine API, not the engine: plain objects, components and a box
// raycast, written from what the plug-in calls, so its code can run outside the game. Nothing
// is drawn.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        None,
        HideAndDontSave,
    }

    public class Object
    {
        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// Removal here is immediate and only a GameObject is handled; Unity destroys at the end of
        /// the frame and also removes a component passed to it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // A destroyed object leaves the scene, so a raycast no longer finds it.
            if (obj is GameObject go) GameObject.Live.Remove(go);
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            Live.Add(this);
        }

        public int layer { get; set; }
        public Transform transform { get; }

        // As the engine does, the new component's Awake runs before AddComponent returns.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            component.GetType()
                .GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            Components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        Transform parent;
        Vector3 local;

        public Vector3 position
        {
            // Only the parent's offset applies here; in Unity, a parent's rotation and scale also
            // move a child.
            get { return parent == null ? local : parent.position + local; }
            set { local = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parent = newParent;
            if (worldPositionStays) position = world;
        }

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.parent)
                if (t == other) return true;
            return false;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; }
        public Vector3 center { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; private set; } = new Vector3[0];
        public int[] triangles { get; private set; } = new int[0];

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetTriangles(List<int> inTriangles, int submesh) { triangles = inTriangles.ToArray(); }

        // Normals and bounds only matter to a renderer, and there is none here.
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new shader here, where Unity returns null for a shader it does not
            // have.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        // Nothing is drawn here, so the shader is not kept.
        public Material(Shader shader) { }

        public Color color { get; set; }
    }

    public struct Color
    {
        public float r, g, b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        // The nearest solid box of a live object on a layer in the mask, along a ray of unit
        // direction, within maxDistance. Boxes are axis-aligned: nothing here rotates.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float best = float.PositiveInfinity;
            foreach (GameObject go in GameObject.Live)
            {
                if ((layerMask & (1 << go.layer)) == 0) continue;
                foreach (BoxCollider box in go.Components.OfType<BoxCollider>())
                {
                    float distance;
                    // Unlike Unity, this skips triggers, which Unity's default query hits, and it
                    // reports a box the ray starts inside at distance 0, which Unity never
                    // detects. It also uses the direction as given, where Unity normalises it.
                    if (box.isTrigger || !Enters(origin, direction, go.transform.position + box.center,
                        box.size, out distance) || distance > maxDistance || distance >= best) continue;
                    best = distance;
                    hitInfo.point = new Vector3(origin.x + direction.x * distance,
                        origin.y + direction.y * distance, origin.z + direction.z * distance);
                }
            }
            return best <= maxDistance;
        }

        // Slab test: the distance at which the ray enters the box, or 0 when it starts inside.
        static bool Enters(Vector3 origin, Vector3 direction, Vector3 center, Vector3 size, out float distance)
        {
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { direction.x, direction.y, direction.z };
            float[] c = { center.x, center.y, center.z };
            float[] half = { size.x / 2f, size.y / 2f, size.z / 2f };
            float near = 0f, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float low = c[i] - half[i], high = c[i] + half[i];
                if (d[i] == 0f)
                {
                    if (o[i] < low || o[i] > high) { distance = 0f; return false; }
                    continue;
                }
                float a = (low - o[i]) / d[i], b = (high - o[i]) / d[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            distance = near;
            return near <= far;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Unity's Time.time counts from the game's start and holds still within a frame; this
        /// reads the wall clock on every call.
        /// </summary>
        static readonly DateTime Started = Process.GetCurrentProcess().StartTime;

        // Seconds since the process started.
        public static float time { get { return (float)(DateTime.Now - Started).TotalSeconds; } }
    }
}
