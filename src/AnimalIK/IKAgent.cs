/*
 * Contracts for the animal IK path: an IKAgent starts or stops ground IK and returns a
 * GroundIKAgent. That agent configures bones, a layer mask, limb settings and grounder settings,
 * and starts or stops the solver.
 */
using System.Collections.Generic;
using DrateRio.IK;
using UnityEngine;

namespace DrateRio.AnimalIK
{
    public interface GroundIKAgent
    {
        LayerMask Layers { get; }
        bool SetBones(Transform pelvis, Transform lastSpine, Transform head, List<Transform> foreLegL, List<Transform> foreLegR, List<Transform> legL, List<Transform> legR);
        bool SetLayers(LayerMask layers = default(LayerMask));
        bool SetLimbIK(ILimbIKData data);
        bool SetGrounderQuadruped(IGrounderQuadrupedData data);
        bool Start();
        bool Stop();
    }

    public interface IKAgent
    {
        GroundIKAgent StartGroundIK();
        bool StopGroundIK();
        bool Stop();
    }
}
