// Stand-in for the engine (UnityEngine), which can't be had here: objects, components and
// transforms of the one loaded scene, with only the members the game's scripts and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>A destroyed object equals null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Clones the object with its children into the scene at that world pose.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) =>
            Engine.Clone(original, position, rotation, parent);

        /// <summary>Takes the object and its children out of the scene at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.Destroy((GameObject)obj);

        public static T FindObjectOfType<T>() => Engine.Components<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        public bool CompareTag(string value) => tag == value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>
        /// Only a whole name matches here; Unity also reads a name containing '/' as a path down
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(g => g.name == name);

        public static GameObject FindGameObjectWithTag(string tag) => Engine.Active().FirstOrDefault(g => g.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Active().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public Transform transform => gameObject.transform;

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public bool CompareTag(string value) => gameObject.CompareTag(value);

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>This object first, then the active children in order, depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            // Unity without includeInactive skips objects not active in the hierarchy; this
            // returns the object's own component even when inactive and screens children only by
            // activeSelf.
            var found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (var child in transform.children.Where(c => c.gameObject.activeSelf))
            {
                found = child.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            var found = GetComponent<T>();
            return found != null || transform.parent is null ? found : transform.parent.GetComponentInParent<T>();
        }

        /// <summary>The copy that Instantiate makes; references are pointed at the clones after.</summary>
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine to its first yield now, then on from the frame loop.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public static void print(object message) => Console.WriteLine(message);
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => parentTransform;

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Only direct children with exactly that name are found, while Unity's Transform.Find also
        /// follows a path such as 'a/b' down the children.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);

        /// <summary>Moves under the new parent (null: the scene root), keeping the world pose.</summary>
        public void SetParent(Transform newParent)
        {
            var pos = position;
            var rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = pos;
            rotation = rot;
        }

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position, Vector3.up);
    }
}
