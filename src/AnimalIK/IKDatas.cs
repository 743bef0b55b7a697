/*
 * This is the animal-side implementation. IKDatas keeps only the animal's GameObject and builds a
 * fresh GroundIKDatas over it for each ground IK request. GroundIKDatas passes every call to one
 * LimbIK instance. Nothing is cached between calls, so starting and stopping each work on their
 * own newly built wrapper over the same GameObject.
 */
using System.Collections.Generic;
using DrateRio.IK;
using UnityEngine;

namespace DrateRio.AnimalIK
{
    public struct IKDatas : IKAgent
    {
        GameObject Datas { get; set; }

        public IKDatas(GameObject datas)
        {
            Datas = datas;
        }

        public GroundIKAgent StartGroundIK()
        {
            // Start runs before returning, so the caller receives an agent that has already been
            // started on this GameObject.
            var data = new GroundIKDatas(Datas);
            data.Start();
            return data;
        }

        public bool StopGroundIK()
        {
            var data = new GroundIKDatas(Datas);
            return data.Stop();
        }

        public bool Stop()
        {
            // Reports true whatever StopGroundIK returned.
            StopGroundIK();

            return true;
        }
    }

    public struct GroundIKDatas : GroundIKAgent
    {
        public LimbIK Instance;
        public LayerMask Layers => Instance.Layers;

        public GroundIKDatas(GameObject datas)
        {
            // Assigned first so the struct field is set on every path; when datas is null this
            // parameterless LimbIK is the one kept.
            Instance = new LimbIK();
            if (datas == null) return;
            Instance = new LimbIK(datas);
        }

        public bool SetBones(Transform pelvis, Transform lastSpine, Transform head, List<Transform> foreLegL,
            List<Transform> foreLegR, List<Transform> legL, List<Transform> legR)
        {
            return Instance.SetBones(pelvis, lastSpine, head, foreLegL, foreLegR, legL, legR);
        }

        public bool SetLayers(LayerMask layers = default)
        {
            return Instance.SetLayers(layers);
        }

        public bool SetLimbIK(ILimbIKData data)
        {
            return Instance.SetLimbIK(data);
        }

        public bool SetGrounderQuadruped(IGrounderQuadrupedData data)
        {
            return Instance.SetGrounderQuadruped(data);
        }

        public bool Start()
        {
            return Instance.Start();
        }

        public bool Stop()
        {
            return Instance.Stop();
        }
    }
}
