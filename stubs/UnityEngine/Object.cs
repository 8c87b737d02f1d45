// A plain stand-in for Unity, written from what the game's scripts call: objects, the scene's hierarchy and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) => original.Copy(null, original.name + "(Clone)");

        /// <summary>
        /// Here a component is only flagged as destroyed and stays in its object's list, where
        /// GetComponent still returns it; Unity removes a destroyed component from its GameObject.
        /// </summary>
        public static void DestroyImmediate(Object obj) => obj.Destroy();

        internal virtual void Destroy() => destroyed = true;
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component component in components.ToArray())
                received |= component is MonoBehaviour && Host.Call(component, methodName, value);
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name) => scene.Find(o => o.name == name && o.activeInHierarchy);

        internal GameObject Copy(Transform parent, string copyName)
        {
            GameObject copy = new GameObject(copyName) { active = active, tag = tag };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.localEulerAngles = transform.localEulerAngles;
            foreach (Component component in components)
                if (!(component is Transform))
                    copy.components.Add(component.CopyTo(copy));
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.Copy(copy.transform, transform.GetChild(i).gameObject.name);
            return copy;
        }

        internal override void Destroy()
        {
            while (transform.childCount > 0)
                transform.GetChild(0).gameObject.Destroy();
            transform.parent = null;
            scene.Remove(this);
            foreach (Component component in components)
                component.destroyed = true;
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>
        /// MemberwiseClone keeps every reference, so a copied component still points into the
        /// original hierarchy; Unity's Instantiate remaps such references to the clones.
        /// </summary>
        internal Component CopyTo(GameObject target)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = target;
            if (copy is MonoBehaviour behaviour)
                behaviour.awoken = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;

        public Quaternion localRotation { get => Quaternion.Euler(localEulerAngles); set => localEulerAngles = value.eulerAngles; }
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public int childCount => children.Count;
        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Transform parent
        {
            get => parentTransform;
            // Here a new parent keeps localPosition, so the world position moves; Unity's parent
            // setter keeps the world position.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Parent rotation is ignored here and in rotation, unlike Unity, which rotates local
            // offsets by the parents' rotations.
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                Vector3 offset = parent == null ? value : value - parent.position, scale = parent == null ? new Vector3(1, 1, 1) : parent.lossyScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public Transform GetChild(int index) => children[index];
    }
}
