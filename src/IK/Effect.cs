using System;
using UnityEngine;
using static UnityEngine.HumanBodyBones;

namespace DrateRio.IK
{
    /// <summary>
    /// Shared base of the effects. Made from an object, an effect works on that object's handler;
    /// made with no object it has none, IsInit is false and every call returns false.
    /// </summary>
    public abstract class Effect<T> where T : BehaviourHandler
    {
        protected readonly T Handler;

        protected Effect()
        {
        }

        protected Effect(GameObject datas)
        {
            if (datas != null) Handler = BehaviourHandlerHelper.GetHandler<T>(datas);
        }

        public bool IsInit => Handler != null;
        public bool Running { get; private set; }

        /// <summary>
        /// What the effect does each frame while it runs.
        /// </summary>
        protected virtual Action Step => Update;

        protected virtual void Update()
        {
        }

        /// <summary>
        /// Makes the change and returns true, or returns false when the effect has no handler.
        /// </summary>
        protected bool Set(Action change)
        {
            if (!IsInit) return false;
            change();
            return true;
        }

        /// <summary>
        /// Joins the handler's frame step, once however often it is called.
        /// </summary>
        protected bool Run()
        {
            return Set(() =>
            {
                Handler.Step -= Step;
                Handler.Step += Step;
                Running = true;
            });
        }

        public bool Stop()
        {
            return Set(() =>
            {
                Handler.Step -= Step;
                Running = false;
            });
        }
    }

    /// <summary>
    /// Base of the humanoid effects, which find their bones through the AvatarIK's Animator.
    /// </summary>
    public abstract class AvatarEffect : Effect<AvatarIK>
    {
        protected static readonly HandType[] Sides = { HandType.Left, HandType.Right };

        protected AvatarEffect()
        {
        }

        protected AvatarEffect(GameObject datas) : base(datas)
        {
        }

        protected Transform Bone(HumanBodyBones bone)
        {
            return Handler.Animator.GetBoneTransform(bone);
        }

        /// <summary>
        /// Shoulder, upper arm, forearm, hand, index finger and thumb: Left gives the left arm, any
        /// other type the right.
        /// </summary>
        protected static HumanBodyBones[] Arm(HandType type)
        {
            return type == HandType.Left
                ? new[] { LeftShoulder, LeftUpperArm, LeftLowerArm, LeftHand, LeftIndexProximal, LeftThumbProximal }
                : new[] { RightShoulder, RightUpperArm, RightLowerArm, RightHand, RightIndexProximal, RightThumbProximal };
        }

        /// <summary>
        /// Turns the bone toward the point by the amount, from 0 to 1. A bone the avatar lacks is
        /// left out.
        /// </summary>
        protected static void Turn(Transform bone, Vector3 point, float amount)
        {
            if (bone == null) return;
            bone.rotation = Quaternion.Slerp(bone.rotation, Quaternion.LookRotation(point - bone.position), amount);
        }

        protected static void Follow(Transform bone, Transform target, float positionWeight, float rotationWeight)
        {
            Follow(bone, target.position, target.rotation, positionWeight, rotationWeight);
        }

        protected static void Follow(Transform bone, Vector3 position, Quaternion rotation, float positionWeight,
            float rotationWeight)
        {
            bone.position = Vector3.Lerp(bone.position, position, positionWeight);
            bone.rotation = Quaternion.Slerp(bone.rotation, rotation, rotationWeight);
        }
    }
}
