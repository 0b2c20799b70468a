// Stand-in for the Unity engine: objects, components, transforms, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity overloads == and the bool conversion for its objects; this stub has neither. A
    /// destroyed object therefore still compares unequal to null here, where in Unity it compares
    /// equal.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Clones a GameObject with its components and children into the active scene. For a
        /// component, the clone's matching component comes back.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject clone = source.CloneInto(null);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            if (original is GameObject) return (T)(Object)clone;
            return (T)(Object)clone.components[source.components.IndexOf((Component)(Object)original)];
        }

        /// <summary>The object takes no further part at once and leaves the scene at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.GetComponentsInChildren<Transform>(true)) t.gameObject.destroyed = true;
            }
            obj.destroyed = true;
            EngineLoop.destroyQueue.Add(obj);
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        /// <summary>A new GameObject joins the active scene.</summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            EngineLoop.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) { active = value; }
        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                // A component is skipped as soon as Destroy marks it. Unity's GetComponent still
                // returns a destroyed component until the end of that frame.
                if (c is T match && !c.destroyed) return match;
            }
            return default;
        }

        internal GameObject CloneInto(Transform parent)
        {
            var clone = new GameObject(name) { tag = tag, active = active };
            clone.transform.parent = parent;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            for (int i = 1; i < components.Count; i++) clone.components.Add(components[i].CloneFor(clone));
            foreach (Transform child in transform.children.ToArray()) child.gameObject.CloneInto(clone.transform);
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public bool CompareTag(string value) => gameObject.CompareTag(value);
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>This object's and its active children's components of type T.</summary>
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        internal T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components)
            {
                if (c is T match && !c.destroyed) found.Add(match);
            }
            foreach (Transform child in t.children) Collect(child, includeInactive, found);
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so a cloned component shares lists and arrays
        /// with the original. Its references to objects in the copied hierarchy still point at the
        /// originals, whereas Unity copies serialized fields and remaps such references to the
        /// clone.
        /// </summary>
        internal virtual Component CloneFor(GameObject owner)
        {
            var clone = (Component)MemberwiseClone();
            clone.gameObject = owner;
            return clone;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override Component CloneFor(GameObject owner)
        {
            var clone = (MonoBehaviour)base.CloneFor(owner);
            clone.started = false;
            return clone;
        }

        /// <summary>Runs the routine to its first yield now, then on from frame to frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            EngineLoop.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null) coroutine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineLoop.coroutines)
            {
                if (c.owner == this) c.done = true;
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal double wakeAt;
        internal long steppedInFrame;

        internal void Step()
        {
            steppedInFrame = EngineLoop.frameCount;
            if (!routine.MoveNext()) { done = true; return; }
            // Only WaitForSeconds adds a delay here. Any other yielded value, including a
            // Coroutine, adds none, whereas Unity waits for a yielded coroutine to finish.
            wakeAt = Time.timeDouble + (routine.Current is WaitForSeconds wait ? wait.seconds : 0);
        }
    }

    /// <summary>Waits in scaled time, so a time scale of 0 holds it.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class ScriptableObject : Object
    {
    }

    public enum Space { World, Self }

    /// <summary>Scale is kept but does not carry to children.</summary>
    public sealed class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>Setting the parent keeps the world position and rotation.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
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

        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set { if (value != Vector3.zero) rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up => rotation * Vector3.up;

        public Vector3 right => rotation * Vector3.right;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped here, whereas Unity keeps it in the attribute's header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped here, whereas Unity keeps it in the attribute's tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }
}
