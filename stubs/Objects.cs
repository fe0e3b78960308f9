// Stand-in for the Unity engine's objects (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour, ScriptableObject): only the members that the game's scripts call. The scene is
// the list of live GameObjects; there is no rendering, physics or frame loop.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // Unity's Instantiate copies the original's components and children; this stub's clone
            // has only the name, the active flag and the parent.
            GameObject clone = new GameObject(original.name + "(Clone)");
            clone.SetActive(original.activeSelf);
            if (parent != null)
            {
                clone.transform.parent = parent;
                parent.children.Add(clone.transform);
            }
            return clone;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = Instantiate(original, (Transform)null);
            clone.transform.position = position;
            return clone;
        }

        public static void Destroy(Object obj)
        {
            // Unity destroys at the end of the frame, together with the children, and removes
            // components passed to it; this stub unlinks at once and ignores anything but a
            // GameObject.
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                GameObject.scene.Remove(gameObject);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.scene.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            scene.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position { get; set; }
        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class MonoBehaviour : Component { }

    public class ScriptableObject : Object { }
}
