// Stand-in for Unity's Camera, Screen, Physics and LayerMask: rays through the screen and boxes
// to hit, with the layers of the project's settings file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 800;
        public static int height = 600;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public class Collider : Component { }

    // An axis-aligned box of the given size about its transform's position.
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public float fieldOfView = 60;

        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
            Vector3 local = new Vector3((2 * position.x / Screen.width - 1) * tan * Screen.width / Screen.height, (2 * position.y / Screen.height - 1) * tan, 1);
            // The ray starts at the camera's position here, while Unity starts it on the camera's
            // near clipping plane.
            return new Ray { origin = transform.position, direction = (transform.rotation * local).normalized };
        }
    }

    public static class Physics
    {
        // The nearest box on the masked layers that the ray enters within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float nearest = maxDistance;
            foreach (BoxCollider box in Engine.objects.SelectMany(o => o.components).OfType<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                // Rotation, scale and a centre offset are ignored here, unlike Unity's
                // BoxCollider.
                Vector3 low = box.transform.position - box.size / 2, high = box.transform.position + box.size / 2;
                float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
                float[] min = { low.x, low.y, low.z }, max = { high.x, high.y, high.z };
                // Starting enter at 0 lets a box that contains the ray's origin be hit at that
                // origin, which Unity's Raycast does not report.
                float enter = 0, exit = nearest;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (Math.Abs(d[i]) < 1e-9f)
                    {
                        if (o[i] < min[i] || o[i] > max[i]) exit = -1;
                        continue;
                    }
                    float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter > exit) continue;
                nearest = enter;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * enter, collider = box };
            }
            return hitInfo.collider != null;
        }
    }

    public static class LayerMask
    {
        // Unity's built-in layers, then the project's user layers from Resources/Layers.txt ("8 Ground").
        static readonly Dictionary<string, int> layers = File.ReadAllLines(Path.Combine(Resources.folder, "Layers.txt"))
            .Select(l => l.Trim().Split(new[] { ' ' }, 2)).Where(p => p.Length == 2)
            .Aggregate(new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } },
                (d, p) => { d[p[1]] = int.Parse(p[0]); return d; });

        public static int NameToLayer(string layerName) { return layers.TryGetValue(layerName, out int layer) ? layer : -1; }
    }
}
