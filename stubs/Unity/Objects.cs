// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, behaviours and
// transforms, with only the members src/ calls. UnityHost runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaternion = System.Numerics.Quaternion;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        // Unity's null rule: a destroyed object equals null and is false.
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => (!a && !b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.components.ForEach(c => c.destroyed = true);
                UnityHost.objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).keepOnLoad = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        public string name;
        public Transform transform { get; } = new Transform();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            UnityHost.objects.Add(this);
        }

        // Runs the new component's Awake at once, as the engine does.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            UnityHost.Call(component, "Awake");
            return component;
        }

        // Finds a live component by its class or by an interface it implements.
        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Collider2D : Component
    {
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return UnityHost.Run(this, routine);
        }
    }

    public class Transform
    {
        const float Radians = (float)(Math.PI / 180.0);
        Quaternion rotation = Quaternion.Identity;
        public Vector3 position;

        // Euler angles in degrees, turned about the object's own axes (z, then x, then y).
        public void Rotate(Vector3 eulers)
        {
            rotation *= Quaternion.CreateFromYawPitchRoll(eulers.y * Radians, eulers.x * Radians, eulers.z * Radians);
        }

        // Moves in local space: the step is turned by the object's rotation.
        public void Translate(float x, float y, float z)
        {
            System.Numerics.Vector3 step = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(x, y, z), rotation);
            position = new Vector3(position.x + step.X, position.y + step.Y, position.z + step.Z);
        }
    }

    public class HideInInspector : Attribute
    {
    }
}
