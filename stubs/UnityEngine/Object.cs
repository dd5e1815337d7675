// Stand-in for Unity's object model (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour):
// not the engine, only the plain lifetime, hierarchy and lookups the game's scripts rely on.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [SerializeField] private string objectName;
        internal bool destroyed;

        /// <summary>A component's name is its object's.</summary>
        public string name
        {
            get => this is Component c ? c.gameObject.name : objectName;
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, position, rotation);
        public static void Destroy(Object obj) => Engine.destroyQueue.Add(obj);
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        [SerializeField] internal List<Component> components = new List<Component>();
        [SerializeField] private bool active = true;
        public string tag = "Untagged";
        internal bool inScene;

        internal GameObject() { }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { owner = this });
            Engine.scene.Add(this);
            inScene = true;
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!inScene || Engine.loading) return;
            Engine.Print((value ? "show " : "hide ") + Engine.PathOf(this));
            if (value) Engine.Wake(this);
            else if (was) Engine.Sleep(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component
        {
            T c = (T)System.Activator.CreateInstance(typeof(T), true);
            c.owner = this;
            components.Add(c);
            if (inScene && !Engine.loading && activeInHierarchy) Engine.Wake(this);
            return c;
        }

        /// <summary>
        /// A plain string comparison, so an undefined tag simply gives false here, while Unity
        /// reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string value) => tag == value;
    }

    public class Component : Object
    {
        [SerializeField] internal GameObject owner;
        internal bool live;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public T GetComponent<T>() => owner.GetComponent<T>();
        public bool CompareTag(string value) => owner.CompareTag(value);

        public T GetComponentInChildren<T>()
        {
            foreach (GameObject go in Engine.Tree(owner))
            {
                if (!go.activeInHierarchy) continue;
                T c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>The engine's own parts: called when the object becomes active, and once a frame while it is.</summary>
        internal virtual void Enabled() { }
        internal virtual void Tick() { }
    }

    public sealed class Transform : Component
    {
        [SerializeField] internal Transform parentTransform;
        [SerializeField] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 eulerAngles;

        // Parents only offset their children; their rotation and scale are not applied.
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }
        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public void LookAt(Vector3 target)
        {
            Vector3 d = target - position;
            float flat = Mathf.Sqrt(d.x * d.x + d.z * d.z);
            // A target above gives a negative x angle, kept unnormalized; Unity reads the same
            // pitch back as 360 minus that angle.
            eulerAngles = new Vector3(-Mathf.Atan2(d.y, flat) * Mathf.Rad2Deg, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it here runs no enable or disable callbacks, unlike Unity's
        /// property, which calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(co);
            Engine.Resume(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in Engine.routines) if (co.owner == this && co.routine == routine) co.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.routines) if (co.owner == this && co.routine != null) co.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.routines.Add(new Coroutine { owner = this, invoke = methodName, wakeAt = Time.time + time, frame = Engine.frame });
        }

        public void CancelInvoke()
        {
            foreach (Coroutine co in Engine.routines) if (co.owner == this && co.invoke != null) co.done = true;
        }
    }

    /// <summary>A running coroutine, or a call waiting from Invoke.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string invoke;
        internal float wakeAt;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
