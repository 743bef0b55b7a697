/*
 * These are the humanoid IK contracts. IKAgent is the facade a caller gets for one character, and
 * each Start or Follow call returns a narrower agent for one kind of IK. Every agent, the facade
 * included, derives from IIKAgent, so all of them can be stopped through one Stop method.
 * Hand-based agents take a HandType to pick a side. GroundIKAgent and IKAgent share their names
 * with the AnimalIK ones, so code that needs both aliases one of them.
 */
using DrateRio.IK;
using UnityEngine;

namespace DrateRio
{
    public interface GroundIKAgent : IIKAgent
    {
        LayerMask Layers { get; }
        bool Start();
        bool Start(LayerMask layer);
    }

    public interface HandIKAgent : IIKAgent
    {
        Transform Hand { get; }
        HandType Type { get; }
        /// <summary>
        /// Weights default to 1. HandIKDatas answers every call with false until its HandIK reports
        /// IsInit.
        /// </summary>
        bool Start(Transform target, float positionWeight = 1f, float rotationWeight = 1f);
        bool Start(Vector3 targetPosition, Quaternion targetRotation, float positionWeight = 1f, float rotationWeight = 1f);
        bool SetWeight(float positionWeight, float rotationWeight);
    }

    public interface HoldIKAgent : IIKAgent
    {
        /// <summary>
        /// Both hands go through one hold agent; the hand type picks the side and defaults to
        /// Right.
        /// </summary>
        bool HoldHand(GameObject target, HandType type = HandType.Right);
        bool StopHold(HandType type);
        bool StopHold();
        bool SetPrecision(int precision);
        bool SetThumbSpread(float ThumbSpreadL, float ThumbSpreadR);
    }

    /// <summary>
    /// This common base lets the facade store unlike agents in one dictionary and stop them all the
    /// same way.
    /// </summary>
    public interface IIKAgent
    {
        bool Stop();
    }

    public interface IKAgent : IIKAgent
    {
        /// <summary>
        /// Only one LookAtIKType drives the look at a time; LookAtIKDatas clears the aim of the
        /// other solver when the type changes.
        /// </summary>
        LookAtIKAgent LookFollow(GameObject aim, LookAtIKType lookAtIKType = LookAtIKType.Original,
            bool keepEyeMotion = false);

        bool StopLookIK();
        GroundIKAgent StartGroundIK();
        GroundIKAgent StartGroundIK(LayerMask layers);
        bool StopGroundIK();
        HandIKAgent StartHandIK(HandType type, Transform target);
        HandIKAgent StartHandIK(HandType type, Vector3 targetPosition, Quaternion targetRotation);
        bool StopHandIK(HandType type);
        PointIKAgent PointFollow(HandType type, GameObject aim, bool finger = true);
        bool StopPointIK(HandType type);
        InteractionIKAgent StartInteraction(GameObject target);
        bool StopInteractionIK();
        /// <summary>
        /// Hold IK keeps one agent for both hands, whereas hand IK and point IK keep one agent per
        /// HandType.
        /// </summary>
        HoldIKAgent HandHold(GameObject target, HandType handType = HandType.Right);
        bool StopHoldIK(HandType handType);
        RideIKAgent Riding(Transform hipsTarget, Transform leftUpperLegTarget, Transform rightUpperLegTarget, Transform leftLowerLegTarget, Transform rightLowerLegTarget, Transform leftFootTarget, Transform rightFootTarget);
        bool StopRideIK();
        bool Stop();
    }

    public interface InteractionIKAgent : IIKAgent
    {
        bool SetWeight(float weight);
        bool SetInteractionTarget(Transform target);
        bool DisplayBone(bool display);
        InteractionTarget InteractionTarget { get; }
        float Weight { get; }
        InteractionActivate ActivateData { get; }
    }

    public interface LookAtIKAgent : IIKAgent
    {
        float Weight { get; }
        float BodyWeight { get; }
        float HeadWeight { get; }
        float EyesWeight { get; }
        Transform Target { get; }
        bool SetWeight(float weight, float bodyWeight, float headWeight, float eyesWeight);
        bool SetMask(bool eyeMask, bool neckMask, bool chestMask, bool spineMask);
        bool SetWeight(float weight);

        /// <summary>
        /// In LookAtIKDatas these ranges reach only the range solver used by the Ex type.
        /// </summary>
        bool SetRange(float eyesRange = 0.2f, float neckRange = 0.3f,
            float chestRange = 0.3f, float spineRange = 0.3f);

        bool LookFollow(GameObject aim, LookAtIKType lookAtIKType = LookAtIKType.Original,
            bool keepEyeMotion = false);

        bool SetTransitional(TransitionalType transitionalType, float value);
    }

    public interface PointIKAgent : IIKAgent
    {
        float Weight { get; }
        /// <summary>
        /// Returns nothing, unlike the other setters, so the caller gets no success flag.
        /// </summary>
        void SetWeight(float weight);
        bool SetFingerActivate(bool finger = true);
        bool SetBoneWeight(float shoulder, float upperarm, float forearm, float hand);
        bool SetBoneMask(bool shoulder, bool upperarm, bool forearm, bool hand, bool finger);
        bool PointFollow(GameObject aim, bool finger = true);
    }

    public interface RideIKAgent : IIKAgent
    {
        bool SetRideTarget(Transform hipsTarget, Transform leftUpperLegTarget, Transform rightUpperLegTarget, Transform leftLowerLegTarget, Transform rightLowerLegTarget, Transform leftFootTarget, Transform rightFootTarget);
        bool TargetRestore();
        bool SetWeight(float weight);
    }
}
