using UnityEngine;
using static UnityEngine.HumanBodyBones;

namespace DrateRio.IK
{
    /// <summary>
    /// Shared base of the two look modes: the look point that the bones turn toward, and how it
    /// moves to a new aim.
    /// </summary>
    public abstract class LookEffect : AvatarEffect
    {
        TransitionalType transitionalType;
        float transitional;
        Vector3 lookPoint;
        Vector3 from;
        float elapsed;

        protected LookEffect()
        {
        }

        protected LookEffect(GameObject datas) : base(datas)
        {
        }

        public float Weight { get; protected set; } = 1f;
        public Transform Target { get; private set; }

        /// <summary>
        /// The look point reaches a new aim over value seconds (Time) or at value metres a second
        /// (Speed); 0 is at once. A negative value is refused.
        /// </summary>
        public bool SetTransitional(TransitionalType transitionalType, float value)
        {
            return value >= 0f && Set(() =>
            {
                this.transitionalType = transitionalType;
                transitional = value;
            });
        }

        /// <summary>
        /// A null aim ends the look. The first aim is looked at at once.
        /// </summary>
        protected bool Follow(GameObject aim)
        {
            if (!IsInit) return false;
            if (aim == null)
            {
                Target = null;
                return Stop();
            }

            Target = aim.transform;
            if (!Running) lookPoint = Target.position;
            from = lookPoint;
            elapsed = 0f;
            return Run();
        }

        protected Vector3 LookPoint()
        {
            elapsed += Time.deltaTime;
            var aim = Target.position;
            if (transitional == 0f) lookPoint = aim;
            else if (transitionalType == TransitionalType.Time) lookPoint = Vector3.Lerp(from, aim, elapsed / transitional);
            else
            {
                var distance = Vector3.Distance(lookPoint, aim);
                var step = transitional * Time.deltaTime;
                lookPoint = distance <= step ? aim : Vector3.Lerp(lookPoint, aim, step / distance);
            }

            return lookPoint;
        }
    }

    /// <summary>
    /// The Original look: spine, head and both eyes turn by the weight times their part.
    /// </summary>
    public class LookAtIK : LookEffect
    {
        public LookAtIK()
        {
        }

        public LookAtIK(GameObject datas) : base(datas)
        {
        }

        public float BodyWeight { get; private set; }
        public float HeadWeight { get; private set; } = 1f;
        public float EyesWeight { get; private set; } = 0.5f;

        public bool SetWeight(float weight, float bodyWeight, float headWeight, float eyesWeight)
        {
            return Set(() =>
            {
                Weight = weight;
                BodyWeight = bodyWeight;
                HeadWeight = headWeight;
                EyesWeight = eyesWeight;
            });
        }

        public bool LookFollow(GameObject aim)
        {
            return Follow(aim);
        }

        protected override void Update()
        {
            var point = LookPoint();
            Turn(Bone(Spine), point, Weight * BodyWeight);
            Turn(Bone(Head), point, Weight * HeadWeight);
            Turn(Bone(LeftEye), point, Weight * EyesWeight);
            Turn(Bone(RightEye), point, Weight * EyesWeight);
        }
    }

    /// <summary>
    /// The Ex look: each masked bone turns by the weight times its range. Keeping the eye motion
    /// leaves the eyes alone.
    /// </summary>
    public class LookAtIKWithRange : LookEffect
    {
        static readonly HumanBodyBones[][] Parts =
        {
            new[] { LeftEye, RightEye }, new[] { Neck }, new[] { Chest }, new[] { Spine }
        };

        bool keepEyeMotion;
        bool[] masks = { true, true, true, true };
        float[] ranges = { 0.2f, 0.3f, 0.3f, 0.3f };

        public LookAtIKWithRange()
        {
        }

        public LookAtIKWithRange(GameObject datas) : base(datas)
        {
        }

        public bool SetWeight(float weight)
        {
            return Set(() => Weight = weight);
        }

        public bool SetMask(bool eyeMask, bool neckMask, bool chestMask, bool spineMask)
        {
            return Set(() => masks = new[] { eyeMask, neckMask, chestMask, spineMask });
        }

        public bool SetRange(float eyesRange, float neckRange, float chestRange, float spineRange)
        {
            return Set(() => ranges = new[] { eyesRange, neckRange, chestRange, spineRange });
        }

        public bool LookFollow(GameObject aim, bool keepEyeMotion)
        {
            this.keepEyeMotion = keepEyeMotion;
            return Follow(aim);
        }

        protected override void Update()
        {
            var point = LookPoint();
            for (var i = keepEyeMotion ? 1 : 0; i < Parts.Length; i++)
            {
                if (!masks[i]) continue;
                foreach (var bone in Parts[i]) Turn(Bone(bone), point, Weight * ranges[i]);
            }
        }
    }
}
