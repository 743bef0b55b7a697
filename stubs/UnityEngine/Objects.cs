// A plain stand-in for the Unity engine's objects, which is not rebuilt here: only the members that
// DrateRio, its tests and its example call, enough to let the project's code run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Takes a component off its object at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component) component.gameObject.Components.Remove(component);
        }
    }

    public class GameObject : Object
    {
        static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();

        public Transform transform { get; }
        public int layer { get; set; }

        public GameObject(string name = "")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            All.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Looks on this object first, then down through its children.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            return transform.Tree().Select(t => t.gameObject.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        internal static IEnumerable<T> Every<T>()
        {
            return All.ToList().SelectMany(go => go.Components.OfType<T>().ToList());
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// The stand-in's own call: plays one frame as the engine would, calling LateUpdate (private
        /// too, wherever declared in the class chain) on every enabled MonoBehaviour.
        /// </summary>
        public static void PlayFrame(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                       BindingFlags.DeclaredOnly;
            foreach (var behaviour in GameObject.Every<MonoBehaviour>().Where(b => b.enabled))
            {
                for (var type = behaviour.GetType(); type != null; type = type.BaseType)
                {
                    var method = type.GetMethod("LateUpdate", flags, null, Type.EmptyTypes, null);
                    if (method == null) continue;
                    method.Invoke(behaviour, null);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A flat floor, endless, at its object's height.
    /// </summary>
    public class Collider : Component
    {
    }

    /// <summary>
    /// World position and rotation. Moving a transform does not move its children.
    /// </summary>
    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        internal IEnumerable<Transform> Tree()
        {
            return new[] { this }.Concat(children.SelectMany(c => c.Tree()));
        }
    }

    /// <summary>
    /// Stands in for the avatar: a bone is the descendant named after it.
    /// </summary>
    public class Animator : Behaviour
    {
        public bool isHuman => GetBoneTransform(HumanBodyBones.Hips) != null;

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            return transform.Tree().FirstOrDefault(t => t.name == humanBoneId.ToString());
        }
    }

    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest,
        Neck, Head, LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm,
        LeftHand, RightHand, LeftEye, RightEye, LeftThumbProximal, LeftIndexProximal, RightThumbProximal,
        RightIndexProximal
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }

    public static class Physics
    {
        /// <summary>
        /// A ray cast down hits the highest floor below its origin, within the distance, whose
        /// object's layer is in the mask.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask)
        {
            var hits = GameObject.Every<Collider>()
                .Where(c => (layerMask & (1 << c.gameObject.layer)) != 0)
                .Select(c => c.transform.position.y)
                .Where(y => direction.y < 0 && y <= origin.y && origin.y - y <= maxDistance).ToList();
            hitInfo = new RaycastHit { point = new Vector3(origin.x, hits.DefaultIfEmpty().Max(), origin.z) };
            return hits.Count > 0;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine($"Warning: {message}");
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
            Console.WriteLine($"DrawLine {start} {end}");
        }
    }
}
