using UnityEngine;

namespace DrateRio.IK
{
    /// <summary>
    /// Original is the registry's "no hand" key. Effects take Left as the left side and any other
    /// type as the right.
    /// </summary>
    public enum HandType
    {
        Original,
        Left,
        Right
    }

    public enum LookAtIKType
    {
        Original,
        Ex
    }

    public enum TransitionalType
    {
        Time,
        Speed
    }

    public delegate void FinishedDelegate(FinishData data);

    public struct FinishData
    {
        public bool Success;
        public string Error;

        public FinishData(bool success, string error = "")
        {
            Success = success;
            Error = error;
        }
    }

    public class InteractionTarget
    {
        public Transform Target;
    }

    public struct InteractionActivate
    {
        public bool Active;
        /// <summary>
        /// Seconds since the interaction started, counted by the frames.
        /// </summary>
        public float Time;
    }

    public interface ILimbIKData
    {
        /// <summary>
        /// How far a foot goes to the floor, from 0 to 1.
        /// </summary>
        float Weight { get; }
    }

    public interface IGrounderQuadrupedData
    {
        /// <summary>
        /// How far above and below a foot the floor is looked for, in metres.
        /// </summary>
        float MaxStep { get; }
    }

    public static class IKAgentExtensions
    {
        public static T GetType<T>(this IIKAgent agent)
        {
            return (T)agent;
        }
    }
}
