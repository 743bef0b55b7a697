using System.Linq;
using UnityEngine;
using static UnityEngine.HumanBodyBones;

namespace DrateRio.IK
{
    /// <summary>
    /// Puts each foot on the floor found straight below it, on the ground layers.
    /// </summary>
    public class GroundIK : AvatarEffect
    {
        public GroundIK()
        {
        }

        public GroundIK(GameObject datas) : base(datas)
        {
        }

        public LayerMask Layers { get; private set; } = ~0;

        public bool Start()
        {
            return Run();
        }

        public bool Start(LayerMask layer)
        {
            return Set(() => Layers = layer) && Run();
        }

        /// <summary>
        /// The ray starts 1 m above the foot and is 2 m long. With no floor the foot stays.
        /// </summary>
        protected override void Update()
        {
            foreach (var foot in new[] { Bone(LeftFoot), Bone(RightFoot) })
            {
                if (Physics.Raycast(foot.position + Vector3.up, Vector3.down, out var hit, 2f, Layers))
                {
                    foot.position = hit.point;
                }
            }
        }
    }

    /// <summary>
    /// Moves hips, upper legs, lower legs and feet to their ride targets by the weight.
    /// </summary>
    public class RideIK : AvatarEffect
    {
        static readonly HumanBodyBones[] Bones =
            { Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot };

        Transform[] targets;
        Vector3[] positions;
        Quaternion[] rotations;
        float weight = 1f;

        public RideIK()
        {
        }

        public RideIK(GameObject datas) : base(datas)
        {
        }

        /// <summary>
        /// Keeps where each target stands now, for TargetRestore.
        /// </summary>
        public bool SetRideTarget(Transform hipsTarget, Transform leftUpperLegTarget, Transform rightUpperLegTarget,
            Transform leftLowerLegTarget, Transform rightLowerLegTarget, Transform leftFootTarget,
            Transform rightFootTarget)
        {
            var all = new[]
            {
                hipsTarget, leftUpperLegTarget, rightUpperLegTarget, leftLowerLegTarget, rightLowerLegTarget,
                leftFootTarget, rightFootTarget
            };
            if (all.Any(target => target == null)) return false;
            return Set(() =>
            {
                targets = all;
                positions = all.Select(target => target.position).ToArray();
                rotations = all.Select(target => target.rotation).ToArray();
            }) && Run();
        }

        public bool SetWeight(float weight)
        {
            return Set(() => this.weight = weight);
        }

        public bool TargetRestore()
        {
            if (targets == null) return false;
            for (var i = 0; i < targets.Length; i++)
            {
                targets[i].position = positions[i];
                targets[i].rotation = rotations[i];
            }

            return true;
        }

        protected override void Update()
        {
            for (var i = 0; i < Bones.Length; i++) Follow(Bone(Bones[i]), targets[i], weight, weight);
        }
    }
}
