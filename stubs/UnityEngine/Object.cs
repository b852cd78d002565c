// Stand-in for Unity's UnityEngine (Object, GameObject, Component, Behaviour, Transform): not the
// engine, only the members this project's scripts call, doing that work plainly.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = (object)a == null || a.destroyed, bGone = (object)b == null || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o && this == o; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original)
        {
            // Unity's one-argument Instantiate keeps the original's position and rotation, while
            // this stub puts the copy at the origin with no rotation.
            return Instantiate(original, Vector3.zero, Quaternion.identity);
        }

        // Makes a new scene object with fresh components of the original's types.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)") { tag = source.tag, layer = source.layer };
            // Each copy gets new components with default field values and no children, whereas
            // Unity copies the field values and the whole child hierarchy.
            foreach (Component c in source.components) copy.AddComponent(c.GetType());
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = source.transform.localScale;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, while Unity delays it until after the current
            // frame's Update.
            if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else if (obj is GameObject g && !g.destroyed)
            {
                while (g.transform.childCount > 0) Destroy(g.transform.GetChild(0).gameObject);
                g.transform.parent = null;
                foreach (Component part in g.components) part.destroyed = true;
                g.transform.destroyed = g.destroyed = true;
                Engine.objects.Remove(g);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>
        /// Any string can be set as a tag here, while Unity throws for a tag the project does not
        /// define.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name) : this(name, true) { }

        // A prefab loaded by Resources is a GameObject outside the scene.
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            if (inScene) Engine.objects.Add(this);
        }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(o => o.name == name); }

        public static GameObject FindGameObjectWithTag(string tag) { return Engine.objects.FirstOrDefault(o => o.tag == tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.objects.Where(o => o.tag == tag).ToArray(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    // World position and rotation of each object; the parent holds its children but does not move them.
    public class Transform : Component
    {
        private Quaternion orientation = Quaternion.identity;
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // Normalised on assignment, as Unity does.
        public Quaternion rotation { get { return orientation; } set { orientation = value.normalized; } }
        public Vector3 eulerAngles { get { return orientation.eulerAngles; } set { orientation = Quaternion.Euler(value); } }
        public int childCount { get { return children.Count; } }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value) value.children.Add(this);
            }
        }

        public Transform GetChild(int index) { return children[index]; }

        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

        public void Rotate(Vector3 eulers) { rotation = orientation * Quaternion.Euler(eulers); }
    }
}
