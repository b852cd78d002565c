// Stand-in for Unity's Animation, AnimationClip, Renderer, Debug, Resources and AddComponentMenu:
// the members this project calls.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        /// <summary>The clip or motion group last cross-faded to.</summary>
        public string playing;

        /// <summary>
        /// Only records the name; unlike Unity's Animation, nothing blends or plays and fadeLength
        /// is ignored.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { playing = animation; }
    }

    public class AnimationClip : Object { }

    public class Material
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The name is dropped; Unity uses it to place the component in the editor's Add Component
        /// menu.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        // Nothing draws here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    // Prefabs are plain files under the project's Resources folder, one component type a line.
    public static class Resources
    {
        internal static readonly string folder = Locate();

        public static Object Load(string path)
        {
            string file = Path.Combine(folder, path + ".prefab");
            if (!File.Exists(file)) return null;
            GameObject prefab = new GameObject(Path.GetFileName(path), false);
            foreach (string line in File.ReadAllLines(file).Where(l => l.Trim() != ""))
                prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(line.Trim())).First(t => t != null));
            return prefab;
        }

        static string Locate()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Resources");
                if (File.Exists(Path.Combine(candidate, "Layers.txt"))) return candidate;
            }
            return "Resources";
        }
    }
}
