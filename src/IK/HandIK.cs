/*
 * Four humanoid effects that move arm bones each frame while joined to the AvatarIK's step. Every
 * setter goes through Set, so on an effect made with no object it changes nothing and returns
 * false. The start calls (Start, PointFollow, HoldHand, SetInteractionTarget) then call Run, so
 * their Update runs once per frame until Stop. Each class keeps its own state and shares none with
 * the others.
 */
using System;
using System.Linq;
using UnityEngine;

namespace DrateRio.IK
{
    /// <summary>
    /// Moves one hand toward a Transform it follows, or to a position and rotation it holds.
    /// </summary>
    public class HandIK : AvatarEffect
    {
        /// <summary>
        /// While set, Update follows this Transform each frame, so the hand tracks it as it moves.
        /// When null, the held position and rotation are used instead.
        /// </summary>
        Transform target;
        Vector3 targetPosition;
        Quaternion targetRotation;
        float positionWeight;
        float rotationWeight;

        public HandIK()
        {
        }

        public HandIK(GameObject datas, HandType type) : base(datas)
        {
            Type = type;
        }

        public HandType Type { get; }
        /// <summary>
        /// Index 3 of Arm is the hand bone. A Type other than Left, Original included, gives the
        /// right hand.
        /// </summary>
        public Transform Hand => IsInit ? Bone(Arm(Type)[3]) : null;

        public bool Start(Transform target, float positionWeight, float rotationWeight)
        {
            if (target == null) return false;
            this.target = target;
            return SetWeight(positionWeight, rotationWeight) && Run();
        }

        /// <summary>
        /// Clearing target switches Update to the fixed pose given here.
        /// </summary>
        public bool Start(Vector3 targetPosition, Quaternion targetRotation, float positionWeight, float rotationWeight)
        {
            target = null;
            this.targetPosition = targetPosition;
            this.targetRotation = targetRotation;
            return SetWeight(positionWeight, rotationWeight) && Run();
        }

        /// <summary>
        /// Each frame the hand covers this share of the remaining gap. With weight 0.5, a hand at x
        /// 0 and a target at x 0.4 go to 0.2 and then 0.3, while weight 1 puts the hand on the
        /// target at once.
        /// </summary>
        public bool SetWeight(float positionWeight, float rotationWeight)
        {
            return Set(() =>
            {
                this.positionWeight = positionWeight;
                this.rotationWeight = rotationWeight;
            });
        }

        protected override void Update()
        {
            // Only the hand bone is moved; the shoulder, upper arm and forearm are left as they
            // are.
            if (target == null) Follow(Hand, targetPosition, targetRotation, positionWeight, rotationWeight);
            else Follow(Hand, target, positionWeight, rotationWeight);
        }
    }

    /// <summary>
    /// Turns the arm of one side, and the index finger while it is active, toward the aim.
    /// </summary>
    public class PointIK : AvatarEffect
    {
        /// <summary>
        /// These are the six bones from Arm. Indices 0 to 3, shoulder to hand, pair with
        /// boneWeights and the first four masks, and index 4 is the index finger. The thumb at 5 is
        /// not used here.
        /// </summary>
        readonly HumanBodyBones[] bones;
        Transform aim;
        bool finger;
        float[] boneWeights = { 1f, 1f, 1f, 1f };
        bool[] masks = { true, true, true, true, true };

        public PointIK()
        {
        }

        public PointIK(GameObject datas, HandType type) : base(datas)
        {
            bones = Arm(type);
        }

        public float Weight { get; private set; } = 1f;

        public bool SetWeight(float weight)
        {
            return Set(() => Weight = weight);
        }

        public bool SetActivate(bool finger)
        {
            return Set(() => this.finger = finger);
        }

        public bool SetBoneWeight(float shoulder, float upperarm, float forearm, float hand)
        {
            return Set(() => boneWeights = new[] { shoulder, upperarm, forearm, hand });
        }

        public bool SetBoneMask(bool shoulder, bool upperarm, bool forearm, bool hand, bool finger)
        {
            return Set(() => masks = new[] { shoulder, upperarm, forearm, hand, finger });
        }

        public bool PointFollow(GameObject aim)
        {
            if (aim == null) return false;
            this.aim = aim.transform;
            return Run();
        }

        protected override void Update()
        {
            for (var i = 0; i < boneWeights.Length; i++)
            {
                // Each bone turns by Weight times its own weight. With Weight 0.5 and a forearm
                // weight 0.6, the forearm slerps 0.3 of the way toward facing the aim each frame.
                if (masks[i]) Turn(Bone(bones[i]), aim.position, Weight * boneWeights[i]);
            }

            // The finger turns only after SetActivate(true) while its mask is on, and it uses
            // Weight alone, with no bone weight.
            if (finger && masks[4]) Turn(Bone(bones[4]), aim.position, Weight);
        }
    }

    /// <summary>
    /// Makes one or both hands hold an object. With no hand held the effect stops.
    /// </summary>
    public class HoldIK : AvatarEffect
    {
        /// <summary>
        /// Slot 0 is the left hand and slot 1 the right, as Side picks them.
        /// </summary>
        readonly Transform[] held = new Transform[2];
        readonly float[] thumbSpread = new float[2];
        /// <summary>
        /// This is the number of halving passes per frame. After n passes, gap / 2^n is left, so
        /// precision 3 brings 0.4 m down to 0.05 m in one frame.
        /// </summary>
        int precision = 1;

        public HoldIK()
        {
        }

        public HoldIK(GameObject datas) : base(datas)
        {
        }

        static int Side(HandType type)
        {
            return type == HandType.Left ? 0 : 1;
        }

        public bool HoldHand(GameObject target, HandType type)
        {
            if (target == null) return false;
            return Set(() => held[Side(type)] = target.transform) && Run();
        }

        public bool SetPrecision(int precision)
        {
            // A value below 1 is refused before the handler is checked, and nothing changes.
            return precision >= 1 && Set(() => this.precision = precision);
        }

        /// <summary>
        /// The spread of each thumb, in degrees.
        /// </summary>
        public bool SetThumbSpread(float thumbSpreadL, float thumbSpreadR)
        {
            return Set(() =>
            {
                thumbSpread[0] = thumbSpreadL;
                thumbSpread[1] = thumbSpreadR;
            });
        }

        public bool StopHold(HandType type)
        {
            // When the other hand is still held, the call returns true without stopping. Only with
            // both slots empty does Stop run.
            return Set(() => held[Side(type)] = null) && (held.Any(hand => hand != null) || Stop());
        }

        public bool StopHold()
        {
            return Set(() => Array.Clear(held, 0, held.Length)) && Stop();
        }

        /// <summary>
        /// Each of the precision passes halves the gap between a held hand and its object.
        /// </summary>
        protected override void Update()
        {
            foreach (var type in Sides)
            {
                var target = held[Side(type)];
                if (target == null) continue;
                var arm = Arm(type);
                var hand = Bone(arm[3]);
                for (var i = 0; i < precision; i++) hand.position = Vector3.Lerp(hand.position, target.position, 0.5f);
                var thumb = Bone(arm[5]);
                // The thumb takes the hand's rotation turned by its spread about the local y axis,
                // so a spread of 0 matches the hand. A missing thumb bone is skipped.
                if (thumb != null) thumb.rotation = hand.rotation * Quaternion.Euler(0f, thumbSpread[Side(type)], 0f);
            }
        }
    }

    /// <summary>
    /// Moves both hands toward the interaction target.
    /// </summary>
    public class InteractionIK : AvatarEffect
    {
        bool display;
        /// <summary>
        /// Seconds since the last SetInteractionTarget. Only Update advances it, so it stays still
        /// while the effect is stopped.
        /// </summary>
        float time;

        public InteractionIK()
        {
        }

        public InteractionIK(GameObject datas) : base(datas)
        {
        }

        public float Weight { get; private set; } = 1f;
        public InteractionTarget InteractionTarget { get; private set; }
        /// <summary>
        /// A new struct is built on each read, and Active mirrors Running.
        /// </summary>
        public InteractionActivate ActivateData => new InteractionActivate { Active = Running, Time = time };

        public bool SetWeight(float weight)
        {
            return Set(() => Weight = weight);
        }

        /// <summary>
        /// While on, each arm is drawn with Debug.DrawLine every frame.
        /// </summary>
        public bool DisplayBone(bool display)
        {
            return Set(() => this.display = display);
        }

        public bool SetInteractionTarget(Transform target)
        {
            if (target == null) return false;
            return Set(() =>
            {
                InteractionTarget = new InteractionTarget { Target = target };
                // Each new target restarts the time from 0.
                time = 0f;
            }) && Run();
        }

        protected override void Update()
        {
            time += Time.deltaTime;
            foreach (var type in Sides)
            {
                var arm = Arm(type);
                var hand = Bone(arm[3]);
                // Both hands move toward the same point. With Weight 1 both land on it in one
                // frame.
                hand.position = Vector3.Lerp(hand.position, InteractionTarget.Target.position, Weight);
                if (!display) continue;
                // The lines go from upper arm to forearm and from forearm to hand.
                Debug.DrawLine(Bone(arm[1]).position, Bone(arm[2]).position);
                Debug.DrawLine(Bone(arm[2]).position, hand.position);
            }
        }
    }
}
