// Part of the plain stand-in for the game engine (no physics, no rendering), written from the calls
// in src/: objects, components, the transform tree and the copying of objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : (o == null && destroyed);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = GameObject.CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    Component.CopyFields((Component)pair.Key, (Component)pair.Value, map);
            Engine.MakeLive(copy);
            return map[original];
        }

        public static void DestroyImmediate(Object obj)
        {
            // A component passed here takes its whole GameObject down, children included. Unity's
            // DestroyImmediate on a component removes only that component.
            GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
            if (go == null)
                return;
            foreach (Transform child in go.transform.children.ToArray())
                DestroyImmediate(child.gameObject);
            go.transform.SetParentInternal(null);
            go.destroyed = true;
            foreach (Component component in go.components)
                component.destroyed = true;
            Engine.Remove(go);
        }

        /// <summary>
        /// Only components are searched, so asking for typeof(GameObject) gives an empty array
        /// here, whereas Unity returns the scene's GameObjects.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type) => Engine.Objects().SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : (GameObject)target;
            // Called on a child, this stub marks the child's root. Unity applies DontDestroyOnLoad
            // only to root objects and warns for others.
            go.transform.root.gameObject.keep = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool live;
        internal bool prefab;
        internal bool keep;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent(typeof(Transform));
            Engine.Created(this);
        }

        private GameObject(string name, bool bare)
        {
            this.name = name;
        }

        public Transform transform => (Transform)components[0];
        public Rigidbody rigidbody => (Rigidbody)GetComponent(typeof(Rigidbody));
        public Collider collider => (Collider)GetComponent(typeof(Collider));
        public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
        public AudioSource audio => (AudioSource)GetComponent(typeof(AudioSource));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.owner = this;
            Serializer.Fill(component, 0);
            components.Add(component);
            if (live)
                Engine.Awake(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// The whole name must match exactly, so a path such as "a/b", which Unity's
        /// GameObject.Find follows through the hierarchy, finds nothing here.
        /// </summary>
        public static GameObject Find(string name) => Engine.Objects().FirstOrDefault(g => g.name == name);

        internal static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            map[source] = copy;
            foreach (Component component in source.components)
            {
                Component made = (Component)Activator.CreateInstance(component.GetType());
                made.owner = copy;
                copy.components.Add(made);
                map[component] = made;
            }
            Transform from = source.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.SetParentInternal(parent);
            Engine.Created(copy);
            foreach (Transform child in from.children)
                CopyTree(child.gameObject, to, map);
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public Rigidbody rigidbody => owner.rigidbody;
        public Collider collider => owner.collider;
        public Renderer renderer => owner.renderer;
        public AudioSource audio => owner.audio;
        public override string name { get => owner.name; set => owner.name = value; }

        public Component GetComponent(Type type) => owner.GetComponent(type);
        public Component GetComponent(string type) => owner.GetComponent(type);

        // A copy's public fields take the original's values; references to parts of the original
        // point at the copy's parts, arrays are cloned, and serialized classes left null are made.
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.IsInitOnly)
                    continue;
                object value = field.GetValue(from);
                if (value is Object o && !ReferenceEquals(o, null) && map.TryGetValue(o, out Object mapped))
                    value = mapped;
                else if (value is System.Array a)
                    value = a.Clone();
                else if (value != null && !(value is Object) && !value.GetType().IsValueType && !(value is string))
                    continue;
                field.SetValue(to, value);
            }
            Serializer.Fill(to, 0);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine_Auto(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    // The engine's serializer: a public field whose type is a [Serializable] class of the scripts,
    // left null when a component is made, gets a new instance, and so on inside it.
    internal static class Serializer
    {
        internal static void Fill(object target, int depth)
        {
            // Nesting stops at a smaller depth here than in Unity's serializer, whose limit is 10.
            if (depth > 6)
                return;
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = field.FieldType;
                if (field.GetValue(target) != null || !type.IsClass || typeof(Object).IsAssignableFrom(type) || !type.IsDefined(typeof(SerializableAttribute), false)
                    || type.Assembly == typeof(Object).Assembly || type.Assembly == typeof(object).Assembly || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                object made = Activator.CreateInstance(type);
                field.SetValue(target, made);
                Fill(made, depth + 1);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            // World position and rotation are kept but localScale is left alone, so world scale
            // can change. Unity's parent setter also keeps world scale where it can.
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                SetParentInternal(value);
                position = p;
                rotation = r;
            }
        }

        internal void SetParentInternal(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only direct children with exactly this name are found. Unity's Transform.Find also
        /// follows paths such as "a/b".
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            set
            {
                if (parentTransform == null)
                    localPosition = value;
                else
                {
                    Vector3 s = parentTransform.lossyScale;
                    Vector3 p = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                    localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
                }
            }
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Transform target)
        {
            Vector3 direction = target.position - position;
            if (direction.magnitude > 0)
                rotation = Quaternion.LookRotation(direction, Vector3.up);
        }
    }
}
