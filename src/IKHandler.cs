/*
 * These wrappers adapt the IK solver types to the agent interfaces, and IKDatas is the facade that
 * creates them on demand. IKDatas keeps one agent per kind of IK, and one per HandType for hand
 * and point IK, in a dictionary keyed by type name and side. A Start or Follow call looks the
 * agent up, creates and registers it if absent, then starts or retargets it. A Stop call removes
 * the entry and stops the agent, and the facade's own Stop stops all registered agents. Each
 * wrapper builds a parameterless solver first and binds it to the GameObject only when one is
 * given.
 */
using System.Collections.Generic;
using System.Linq;
using DrateRio.IK;
using UnityEngine;

namespace DrateRio
{
    /// <summary>
    /// Wraps one side's HandIK; every method checks IsInit first and returns false instead of
    /// calling a solver that is not initialised.
    /// </summary>
    public struct HandIKDatas : HandIKAgent
    {
        /// <summary>
        /// These properties read straight through, without the IsInit check that the methods make.
        /// </summary>
        public Transform Hand => Instance.Hand;
        public HandType Type => Instance.Type;
        HandIK Instance;

        public HandIKDatas(GameObject datas, HandType type)
        {
            // Assigned before the null check so every field is set on each path; with null datas
            // the parameterless HandIK remains.
            Instance = new HandIK();
            if (datas == null) return;
            Instance = new HandIK(datas, type);
        }

        public bool Start(Transform target, float positionWeight = 1f, float rotationWeight = 1f)
        {
            if (!Instance.IsInit) return false;
            return Instance.Start(target, positionWeight, rotationWeight);
        }

        public bool Start(Vector3 targetPosition, Quaternion targetRotation, float positionWeight = 1f, float rotationWeight = 1f)
        {
            if (!Instance.IsInit) return false;
            return Instance.Start(targetPosition, targetRotation, positionWeight, rotationWeight);
        }

        public bool SetWeight(float positionWeight, float rotationWeight)
        {
            if (!Instance.IsInit) return false;
            return Instance.SetWeight(positionWeight, rotationWeight);
        }

        public bool Stop()
        {
            if (!Instance.IsInit) return false;
            return Instance.Stop();
        }
    }

    /// <summary>
    /// Humanoid ground IK wrapper; unlike the animal one, it can also start with an explicit layer
    /// mask.
    /// </summary>
    public struct GroundIKDatas : GroundIKAgent
    {
        public LayerMask Layers => Instance.Layers;
        GroundIK Instance;

        public GroundIKDatas(GameObject datas)
        {
            Instance = new GroundIK();
            if (datas == null) return;
            Instance = new GroundIK(datas);
        }

        public bool Start()
        {
            return Instance.Start();
        }

        public bool Start(LayerMask layer)
        {
            return Instance.Start(layer);
        }

        public bool Stop()
        {
            return Instance.Stop();
        }
    }

    /// <summary>
    /// This is a class rather than a struct like the other wrappers, so every reference the facade
    /// returns points to the same object and its HoldIK.
    /// </summary>
    public class HoldIKDatas : HoldIKAgent
    {
        HoldIK Instance;

        public HoldIKDatas(GameObject datas)
        {
            Instance = new HoldIK();
            if (datas == null) return;
            Instance = new HoldIK(datas);
        }

        public bool HoldHand(GameObject target, HandType type = HandType.Right)
        {
            return Instance.HoldHand(target, type);
        }

        public bool SetPrecision(int precision)
        {
            return Instance.SetPrecision(precision);
        }

        public bool SetThumbSpread(float ThumbSpreadL, float ThumbSpreadR)
        {
            return Instance.SetThumbSpread(ThumbSpreadL, ThumbSpreadR);
        }

        /// <summary>
        /// A call to StopHold() with no argument binds to the parameterless overload below, not to
        /// this one with its default, because C# prefers the candidate that needs no optional
        /// arguments.
        /// </summary>
        public bool StopHold(HandType type = HandType.Right)
        {
            return Instance.StopHold(type);
        }

        public bool StopHold()
        {
            return Instance.StopHold();
        }

        /// <summary>
        /// Calls the parameterless StopHold, passing no hand type.
        /// </summary>
        public bool Stop()
        {
            return this.StopHold();
        }
    }

    /// <summary>
    /// Facade over one character's GameObject; copies of this struct share the agent dictionary
    /// because only its reference is copied.
    /// </summary>
    public struct IKDatas : IKAgent
    {
        GameObject Datas { get; set; }
        /// <summary>
        /// The key is the agent type name plus the hand type. HandIKDatas for HandType.Right is
        /// stored as "HandIKDatas_Right", and a non-hand agent uses Original, as in
        /// "LookAtIKDatas_Original".
        /// </summary>
        Dictionary<string, IIKAgent> IKAgents { get; set; }

        public IKDatas(GameObject datas)
        {
            Datas = datas;
            IKAgents = new Dictionary<string, IIKAgent>();
        }

        /// <summary>
        /// Returns the agent registered under the key, or null if there is none; T must be the
        /// exact stored type, because its name builds the key.
        /// </summary>
        IIKAgent GetIKAgent<T>(HandType type = HandType.Original) where T : IIKAgent
        {
            IIKAgent value = null;
            if (IKAgents.ContainsKey($"{typeof(T).Name}_{type}")) value = IKAgents[$"{typeof(T).Name}_{type}"];
            return value;
        }

        void SetIKAgent(IIKAgent data, HandType type = HandType.Original)
        {
            // Uses the runtime type name, which matches typeof(T).Name in GetIKAgent when the
            // stored value is exactly T; writing to an existing key replaces the old agent without
            // stopping it.
            IKAgents[$"{data.GetType().Name}_{type}"] = data;
        }

        /// <summary>
        /// A missing agent counts as success, so stopping a second time returns true.
        /// </summary>
        bool StopIKAgent<T>(HandType type = HandType.Original) where T : IIKAgent
        {
            var agent = GetIKAgent<T>(type);
            if (agent == null) return true;
            // The entry is removed before Stop runs, so it is gone even if the agent reports
            // failure.
            IKAgents.Remove($"{typeof(T).Name}_{type}");
            return agent.Stop();
        }

        public LookAtIKAgent LookFollow(GameObject aim, LookAtIKType lookAtIKType = LookAtIKType.Original, bool keepEyeMotion = false)
        {
            // Get or create: the first call builds and registers the agent, and later calls reuse
            // the registered one and only retarget it.
            var agent = GetIKAgent<LookAtIKDatas>();
            if (agent == null)
            {
                agent = new LookAtIKDatas(Datas);
                SetIKAgent(agent);
            }

            var data = agent.GetType<LookAtIKDatas>();
            data.LookFollow(aim, lookAtIKType, keepEyeMotion);
            return data;
        }

        public bool StopLookIK()
        {
            return StopIKAgent<LookAtIKDatas>();
        }

        public GroundIKAgent StartGroundIK()
        {
            var agent = GetIKAgent<GroundIKDatas>();
            if (agent == null)
            {
                agent = new GroundIKDatas(Datas);
                SetIKAgent(agent);
            }

            var data = agent.GetType<GroundIKDatas>();
            // Start runs on every StartGroundIK call, including when the agent already existed.
            data.Start();
            return data;
        }

        public GroundIKAgent StartGroundIK(LayerMask layers)
        {
            var agent = GetIKAgent<GroundIKDatas>();
            if (agent == null)
            {
                agent = new GroundIKDatas(Datas);
                SetIKAgent(agent);
            }

            var data = agent.GetType<GroundIKDatas>();
            data.Start(layers);
            return data;
        }

        public bool StopGroundIK()
        {
            return StopIKAgent<GroundIKDatas>();
        }

        public HandIKAgent StartHandIK(HandType type, Transform target)
        {
            // The lookup is by hand type, so each HandType value gets its own HandIKDatas.
            var agent = GetIKAgent<HandIKDatas>(type);
            if (agent == null)
            {
                agent = new HandIKDatas(Datas, type);
                SetIKAgent(agent, type);
            }

            var data = agent.GetType<HandIKDatas>();
            // Position and rotation weights take the HandIKAgent defaults of 1.
            data.Start(target);
            return data;
        }

        public HandIKAgent StartHandIK(HandType type, Vector3 targetPosition, Quaternion targetRotation)
        {
            var agent = GetIKAgent<HandIKDatas>(type);
            if (agent == null)
            {
                agent = new HandIKDatas(Datas, type);
                SetIKAgent(agent, type);
            }

            var data = agent.GetType<HandIKDatas>();
            data.Start(targetPosition, targetRotation);
            return data;
        }

        public bool StopHandIK(HandType type)
        {
            // Only the agent for this side is removed and stopped.
            return StopIKAgent<HandIKDatas>(type);
        }

        public PointIKAgent PointFollow(HandType type, GameObject aim, bool finger = true)
        {
            // One point agent per hand side, keyed the same way as the hand IK agents.
            var agent = GetIKAgent<PointIKDatas>(type);
            if (agent == null)
            {
                agent = new PointIKDatas(Datas, type);
                SetIKAgent(agent, type);
            }

            var data = agent.GetType<PointIKDatas>();
            data.PointFollow(aim, finger);
            return data;
        }

        public bool StopPointIK(HandType type)
        {
            return StopIKAgent<PointIKDatas>(type);
        }

        public HoldIKAgent HandHold(GameObject target, HandType handType = HandType.Right)
        {
            // Looked up without a hand type, so one hold agent stored as "HoldIKDatas_Original"
            // serves both hands; handType goes only to HoldHand.
            var agent = GetIKAgent<HoldIKDatas>();
            if (agent == null)
            {
                agent = new HoldIKDatas(Datas);
                SetIKAgent(agent);
            }

            var data = agent.GetType<HoldIKDatas>();
            data.HoldHand(target, handType);
            return data;
        }

        /// <summary>
        /// Frees that hand through the one hold agent; the other hand stays held.
        /// </summary>
        public bool StopHoldIK(HandType type)
        {
            var agent = GetIKAgent<HoldIKDatas>();
            // Returns true when no hold agent exists; the agent stays registered after a hand is
            // freed.
            return agent == null || agent.GetType<HoldIKDatas>().StopHold(type);
        }

        public InteractionIKAgent StartInteraction(GameObject target)
        {
            var agent = GetIKAgent<InteractionIKDatas>();
            if (agent == null)
            {
                agent = new InteractionIKDatas(Datas);
                SetIKAgent(agent);
            }

            var data = agent.GetType<InteractionIKDatas>();
            // target must not be null, because its transform is read here; only that Transform
            // goes to the agent.
            data.SetInteractionTarget(target.transform);
            return data;
        }

        public bool StopInteractionIK()
        {
            return StopIKAgent<InteractionIKDatas>();
        }

        public RideIKAgent Riding(Transform hipsTarget, Transform leftUpperLegTarget, Transform rightUpperLegTarget,
            Transform leftLowerLegTarget, Transform rightLowerLegTarget, Transform leftFootTarget,
            Transform rightFootTarget)
        {
            var agent = GetIKAgent<RideIKDatas>();
            if (agent == null)
            {
                agent = new RideIKDatas(Datas);
                SetIKAgent(agent);
            }

            var data = agent.GetType<RideIKDatas>();
            // Each call replaces all seven targets on the single ride agent.
            data.SetRideTarget(hipsTarget, leftUpperLegTarget, rightUpperLegTarget, leftLowerLegTarget, rightLowerLegTarget, leftFootTarget, rightFootTarget);
            return data;
        }

        public bool StopRideIK()
        {
            return StopIKAgent<RideIKDatas>();
        }

        public bool Stop()
        {
            // A default-constructed IKDatas has a null dictionary; both that case and an empty
            // dictionary report success with nothing to stop.
            if (IKAgents == null || IKAgents.Count == 0) return true;
            // ToList takes a snapshot of the agents before they are stopped, and each agent's Stop
            // result is ignored.
            foreach (var agent in IKAgents.Values.ToList()) agent.Stop();
            // The old dictionary is replaced, so later Start calls create fresh agents.
            IKAgents = new Dictionary<string, IIKAgent>();
            return true;
        }
    }

    /// <summary>
    /// Passes calls through to InteractionIK; the facade sets its target from the GameObject given
    /// to StartInteraction.
    /// </summary>
    public struct InteractionIKDatas : InteractionIKAgent
    {
        InteractionIK Instance;

        public float Weight => Instance.Weight;
        public InteractionTarget InteractionTarget => Instance.InteractionTarget;

        public InteractionActivate ActivateData => Instance.ActivateData;

        public InteractionIKDatas(GameObject datas)
        {
            Instance = new InteractionIK();
            if (datas == null) return;
            Instance = new InteractionIK(datas);
        }

        public bool SetWeight(float weight)
        {
            return Instance.SetWeight(weight);
        }

        public bool SetInteractionTarget(Transform target)
        {
            return Instance.SetInteractionTarget(target);
        }

        public bool DisplayBone(bool display)
        {
            return Instance.DisplayBone(display);
        }

        public bool Stop()
        {
            return Instance.Stop();
        }
    }

    /// <summary>
    /// Holds two solvers for the same GameObject, the plain LookAtIK and LookAtIKWithRange. Type
    /// records which of them currently follows the aim, and Weight and Target report from that one.
    /// </summary>
    public struct LookAtIKDatas : LookAtIKAgent
    {
        LookAtIK Instance;
        LookAtIKWithRange RangeInstance;
        LookAtIKType Type;
        public float Weight => Type == LookAtIKType.Original ? Instance.Weight : RangeInstance.Weight;
        /// <summary>
        /// Body, head and eyes weights always come from the plain solver, whichever type is active.
        /// </summary>
        public float BodyWeight => Instance.BodyWeight;
        public float HeadWeight => Instance.HeadWeight;
        public float EyesWeight => Instance.EyesWeight;
        public Transform Target => Type == LookAtIKType.Original ? Instance.Target : RangeInstance.Target;

        public LookAtIKDatas(GameObject datas)
        {
            Instance = new LookAtIK();
            RangeInstance = new LookAtIKWithRange();
            // Starts as Original, so Weight and Target read the plain solver until LookFollow
            // picks Ex.
            Type = LookAtIKType.Original;

            if (datas == null) return;
            Instance = new LookAtIK(datas);
            RangeInstance = new LookAtIKWithRange(datas);
        }

        public bool SetWeight(float weight)
        {
            // Sets the plain solver with fixed body 0, head 1 and eyes 0.5, and the range solver
            // with the weight alone; because of &&, the range solver is left as it was if the
            // first call returns false.
            return Instance.SetWeight(weight, 0f, 1f, 0.5f) &&
                   RangeInstance.SetWeight(weight);
        }

        public bool SetMask(bool eyeMask, bool neckMask, bool chestMask, bool spineMask)
        {
            // Masks exist only on the range solver.
            return RangeInstance.SetMask(eyeMask, neckMask, chestMask, spineMask);
        }

        public bool SetWeight(float weight, float bodyWeight, float headWeight, float eyesWeight)
        {
            return Instance.SetWeight(weight, bodyWeight, headWeight, eyesWeight);
        }

        public bool SetRange(float eyesRange = 0.2f,
            float neckRange = 0.3f,
            float chestRange = 0.3f, float spineRange = 0.3f)
        {
            return RangeInstance.SetRange(eyesRange, neckRange, chestRange, spineRange);
        }

        public bool LookFollow(GameObject aim, LookAtIKType lookAtIKType = LookAtIKType.Original,
            bool keepEyeMotion = false)
        {
            // Each branch records the chosen type, clears the other solver's aim by passing null,
            // then aims the chosen solver, so afterwards only one solver has a target.
            switch (lookAtIKType)
            {
                case LookAtIKType.Original:
                    Type = LookAtIKType.Original;
                    RangeInstance.LookFollow(null, keepEyeMotion);
                    return Instance.LookFollow(aim);
                case LookAtIKType.Ex:
                    Type = LookAtIKType.Ex;
                    Instance.LookFollow(null);
                    return RangeInstance.LookFollow(aim, keepEyeMotion);
            }

            // Any other LookAtIKType returns false and leaves Type and both solvers unchanged.
            return false;
        }

        public bool SetTransitional(TransitionalType transitionalType, float value)
        {
            // Both solvers are always called so each receives the setting; success from either one
            // counts.
            var org = Instance.SetTransitional(transitionalType, value);
            var ex = RangeInstance.SetTransitional(transitionalType, value);
            return org || ex;
        }

        public bool Stop()
        {
            // Because of &&, the range solver is stopped only when the plain one reports success.
            return Instance.Stop() && RangeInstance.Stop();
        }
    }

    public struct PointIKDatas : PointIKAgent
    {
        private PointIK Instance;
        public float Weight => Instance.Weight;

        public PointIKDatas(GameObject datas, HandType handType)
        {
            Instance = new PointIK();
            if (datas == null) return;
            Instance = new PointIK(datas, handType);
        }

        public void SetWeight(float weight)
        {
            Instance.SetWeight(weight);
        }

        public bool PointFollow(GameObject aim, bool finger = true)
        {
            // Finger activation runs only when PointFollow succeeds, and both must succeed for the
            // result to be true.
            return Instance.PointFollow(aim) && SetFingerActivate(finger);
        }

        public bool Stop()
        {
            return Instance.Stop();
        }

        public bool SetFingerActivate(bool Finger)
        {
            return Instance.SetActivate(Finger);
        }

        public bool SetBoneWeight(float shoulder, float upperarm, float forearm, float hand)
        {
            return Instance.SetBoneWeight(shoulder, upperarm, forearm, hand);
        }

        public bool SetBoneMask(bool shoulder, bool upperarm, bool forearm, bool hand, bool finger)
        {
            return Instance.SetBoneMask(shoulder, upperarm, forearm, hand, finger);
        }
    }

    /// <summary>
    /// Passes calls through to RideIK; the facade resends all targets through SetRideTarget on each
    /// Riding call.
    /// </summary>
    public struct RideIKDatas : RideIKAgent
    {
        RideIK Instance;

        public RideIKDatas(GameObject datas)
        {
            Instance = new RideIK();
            if (datas == null) return;
            Instance = new RideIK(datas);
        }

        public bool SetRideTarget(Transform hipsTarget, Transform leftUpperLegTarget, Transform rightUpperLegTarget,
            Transform leftLowerLegTarget, Transform rightLowerLegTarget, Transform leftFootTarget,
            Transform rightFootTarget)
        {
            return Instance.SetRideTarget(hipsTarget, leftUpperLegTarget, rightUpperLegTarget, leftLowerLegTarget,
                rightLowerLegTarget, leftFootTarget, rightFootTarget);
        }

        public bool SetWeight(float weight)
        {
            return Instance.SetWeight(weight);
        }

        public bool Stop()
        {
            return Instance.Stop();
        }

        public bool TargetRestore()
        {
            return Instance.TargetRestore();
        }
    }
}
