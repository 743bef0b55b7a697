using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrateRio.IK
{
    /// <summary>
    /// The component that carries a character's IK. Running effects join its Step, which runs once
    /// a frame while the component is enabled.
    /// </summary>
    public abstract class BehaviourHandler : MonoBehaviour
    {
        public event Action Step;

        public bool Enabled
        {
            get => enabled;
            set => enabled = value;
        }

        public Animator Animator { get; protected set; }

        public abstract bool Init();

        void LateUpdate()
        {
            Step?.Invoke();
        }
    }

    public static class BehaviourHandlerHelper
    {
        public static T GetHandler<T>(GameObject datas) where T : BehaviourHandler
        {
            return datas.GetComponent<T>();
        }

        public static T AddHandler<T>(GameObject datas) where T : BehaviourHandler, new()
        {
            return datas.AddComponent<T>();
        }

        public static void Destroy(BehaviourHandler handler)
        {
            UnityEngine.Object.Destroy(handler);
        }
    }

    public class AvatarIK : BehaviourHandler
    {
        /// <summary>
        /// Needs a human Animator on the handler's own object.
        /// </summary>
        public override bool Init()
        {
            Animator = GetComponent<Animator>();
            return Animator != null && Animator.isHuman;
        }
    }

    /// <summary>
    /// Keeps the animal's ground state, because every animal agent call makes a new LimbIK.
    /// </summary>
    public class AnimalIK : BehaviourHandler
    {
        internal Transform Pelvis;
        internal Transform LastSpine;
        internal Transform Head;
        /// <summary>
        /// Fore left, fore right, hind left, hind right.
        /// </summary>
        internal List<Transform>[] Legs;
        internal LayerMask Layers = ~0;
        internal float Weight = 1f;
        internal float MaxStep = 1f;

        public override bool Init()
        {
            Animator = GetComponent<Animator>();
            return Animator != null;
        }

        /// <summary>
        /// The pelvis moves by the mean rise of the hind feet, the last spine bone and the head by
        /// that of the fore feet.
        /// </summary>
        internal void Ground()
        {
            var rise = Legs.Select(Place).ToArray();
            Pelvis.position += Vector3.up * ((rise[2] + rise[3]) / 2f);
            var fore = Vector3.up * ((rise[0] + rise[1]) / 2f);
            LastSpine.position += fore;
            Head.position += fore;
        }

        /// <summary>
        /// Moves the leg's last transform toward the floor below it by the weight, and returns how
        /// far it rose.
        /// </summary>
        float Place(List<Transform> leg)
        {
            var foot = leg[leg.Count - 1];
            if (!Physics.Raycast(foot.position + Vector3.up * MaxStep, Vector3.down, out var hit, 2f * MaxStep,
                    Layers)) return 0f;
            var rise = (hit.point.y - foot.position.y) * Weight;
            foot.position += Vector3.up * rise;
            return rise;
        }
    }
}
