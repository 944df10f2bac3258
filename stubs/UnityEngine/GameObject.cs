// Stand-in for the engine's scene objects: Object, GameObject, components, Transform, Camera.
// The start (Player) builds the scenes and calls the scripts' Awake/Update/LateUpdate/FixedUpdate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave }

    public class Object
    {
        public string name;
        public HideFlags hideFlags;

        /// <summary>
        /// Only a null reference gives false here; in Unity a destroyed object also compares equal
        /// to null, so after DestroyImmediate this stub still reports the object as alive.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null);

        public static void DestroyImmediate(Object o)
        {
            // Only game objects are removed here; in Unity DestroyImmediate also destroys
            // components and assets, which this stub leaves untouched.
            if (o is GameObject g) g.Remove();
        }
    }

    public sealed class GameObject : Object
    {
        // Every object of the loaded scene, in creation order.
        internal static List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        internal string tag = "Untagged";

        public GameObject() : this("GameObject") { }

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            all.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) { active = value; }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c));

        public T GetComponent<T>() => (T)(object)components.Find(c => c is T);

        // Depth first: this object, then its active children.
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeInHierarchy) found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        // Active objects only, as the engine does.
        public static GameObject Find(string name) => all.Find(g => g.name == name && g.activeInHierarchy);

        internal void Remove()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Remove();
            transform.parent?.children.Remove(transform);
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        internal Transform parent => parentTransform;

        public void SetParent(Transform p)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            rotation = rot;
            position = pos;
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set
            {
                // A zero direction keeps the rotation.
                if (value.sqrMagnitude < 1e-10f) return;
                rotation = Quaternion.LookRotation(value);
            }
        }

        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 up => rotation * new Vector3(0, 1, 0);

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        /// <summary>
        /// Matches only a direct child's exact name; Unity also takes a slash-separated path into
        /// deeper children.
        /// </summary>
        public Transform Find(string n) => children.Find(c => c.gameObject.name == n);
    }

    public class Camera : Behaviour
    {
        public float farClipPlane = 1000f;

        // The enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject g in GameObject.all)
                {
                    if (g.tag != "MainCamera" || !g.activeInHierarchy) continue;
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        // No renderer: the cube map stays as it is.
        public bool RenderToCubemap(RenderTexture cubemap) => true;
    }
}
