// Stand-in for the Unity engine's built-in components and physics (Renderer, MeshRenderer,
// MeshFilter, Collider, SphereCollider, Rigidbody, Camera, Physics, RaycastHit) and its blank
// assets (Material, Texture). Not Unity: nothing is drawn; colliders are spheres.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object { }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public Material sharedMaterial
        {
            get { return sharedMaterials.FirstOrDefault(); }
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
        /// <summary>
        /// Gives a new array holding the same Material objects as sharedMaterials in this stub,
        /// unlike Unity, where reading materials gives the renderer its own copies of its
        /// materials.
        /// </summary>
        public Material[] materials { get { return (Material[])sharedMaterials.Clone(); } }
    }

    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
    }

    public struct RaycastHit
    {
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        internal static HashSet<(SphereCollider, SphereCollider)> contacts = new HashSet<(SphereCollider, SphereCollider)>();

        static List<SphereCollider> Active()
        {
            return PlayerLoop.Live().SelectMany(g => g.components).OfType<SphereCollider>().Where(c => c && c.enabled).ToList();
        }

        /// <summary>Nearest enabled sphere that the ray enters within maxDistance; a ray that starts inside a sphere does not hit it.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (SphereCollider c in Active())
            {
                Vector3 oc = ray.origin - c.transform.position;
                float r = c.worldRadius, b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - r * r;
                float disc = b * b - cc;
                if (cc <= 0 || disc < 0) continue;
                float t = -b - (float)Math.Sqrt(disc);
                if (t >= 0 && t <= maxDistance && t < hitInfo.distance)
                    hitInfo = new RaycastHit { distance = t, collider = c };
            }
            return hitInfo.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            return Raycast(new Ray(start, end - start), out hitInfo, Vector3.Distance(start, end));
        }

        /// <summary>After FixedUpdate: two colliders that begin to overlap, one a trigger, call OnTriggerEnter on both objects.</summary>
        internal static void Contacts()
        {
            List<SphereCollider> all = Active();
            var now = new HashSet<(SphereCollider, SphereCollider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    SphereCollider a = all[i], b = all[j];
                    // A pair counts here even when neither object has a Rigidbody, unlike Unity,
                    // where trigger messages need a Rigidbody on one of the two objects.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject &&
                        Vector3.Distance(a.transform.position, b.transform.position) < a.worldRadius + b.worldRadius)
                        now.Add((a, b));
                }
            // This stub sends only OnTriggerEnter, for pairs that begin to overlap, while Unity
            // also sends OnTriggerStay and OnTriggerExit.
            foreach (var pair in now.Where(p => !contacts.Contains(p)).ToList())
            {
                foreach (Component c in pair.Item1.gameObject.components.ToArray()) if (c is MonoBehaviour) PlayerLoop.Send(c, "OnTriggerEnter", pair.Item2);
                foreach (Component c in pair.Item2.gameObject.components.ToArray()) if (c is MonoBehaviour) PlayerLoop.Send(c, "OnTriggerEnter", pair.Item1);
            }
            contacts = now;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>The enabled camera on an object tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled); }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0));
        }

        /// <summary>The perspective ray from the camera through a point of the viewport (0..1 on each axis).</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360), aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((position.x * 2 - 1) * tan * aspect, (position.y * 2 - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
