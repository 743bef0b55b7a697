/*
 * Lets an animal agent set up and run ground placement without holding any state itself. Every
 * setter writes to the handler's AnimalIK fields, and the step joined by Run is the handler's
 * Ground. SetBones must come before Start, which refuses while no legs are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrateRio.IK
{
    /// <summary>
    /// The animal's ground placement. Its state lives on the object's AnimalIK, so a LimbIK made
    /// later can stop what an earlier one started.
    /// </summary>
    public class LimbIK : Effect<AnimalIK>
    {
        public LimbIK()
        {
        }

        public LimbIK(GameObject datas) : base(datas)
        {
        }

        public LayerMask Layers => IsInit ? Handler.Layers : ~0;
        /// <summary>
        /// The delegate is the same handler's Ground method each time, and such delegates compare
        /// equal. This is why Stop on a later LimbIK removes what an earlier one joined.
        /// </summary>
        protected override Action Step => Handler.Ground;

        public bool SetBones(Transform pelvis, Transform lastSpine, Transform head, List<Transform> foreLegL,
            List<Transform> foreLegR, List<Transform> legL, List<Transform> legR)
        {
            var legs = new[] { foreLegL, foreLegR, legL, legR };
            if (pelvis == null || lastSpine == null || head == null) return false;
            // Every leg needs at least one transform, because Place moves the last one.
            if (legs.Any(leg => leg == null || leg.Count == 0)) return false;
            return Set(() =>
            {
                Handler.Pelvis = pelvis;
                Handler.LastSpine = lastSpine;
                Handler.Head = head;
                Handler.Legs = legs;
            });
        }

        public bool SetLayers(LayerMask layers)
        {
            return Set(() => Handler.Layers = layers);
        }

        public bool SetLimbIK(ILimbIKData data)
        {
            return data != null && Set(() => Handler.Weight = data.Weight);
        }

        public bool SetGrounderQuadruped(IGrounderQuadrupedData data)
        {
            return data != null && Set(() => Handler.MaxStep = data.MaxStep);
        }

        /// <summary>
        /// Refused until the bones are set.
        /// </summary>
        public bool Start()
        {
            // IsInit is checked first, so Handler.Legs is never read on a missing handler.
            return IsInit && Handler.Legs != null && Run();
        }
    }
}
