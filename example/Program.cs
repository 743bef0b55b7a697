/*
 * Builds a floor with a Collider, a humanoid whose Body carries the Animator, and a cup, then
 * starts right-hand IK and a look toward the cup on the humanoid's agent and plays one frame. It
 * then builds a dog with four two-transform legs, sets its ground IK bones before starting it,
 * plays a frame and prints how far the fore left foot moved.
 */
using System;
using System.Collections.Generic;
using DrateRio.IK;
using UnityEngine;

namespace DrateRio.Example
{
    /// <summary>
    /// Plays the engine's part: builds a humanoid, a cup, a four-legged animal and a floor on the
    /// stand-in engine, drives them through MotionHandler and plays a frame for each.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The parent is set before the position, so the numbers passed are world coordinates, not
        /// offsets from the parent.
        /// </summary>
        static Transform Make(string name, Transform parent, float x, float y, float z)
        {
            var transform = new GameObject(name).transform;
            transform.parent = parent;
            transform.position = new Vector3(x, y, z);
            return transform;
        }

        static void Main()
        {
            Make("Floor", null, 0f, 0f, 0f).gameObject.AddComponent<Collider>();

            var player = new GameObject("Player");
            var body = Make("Body", player.transform, 0f, 0f, 0f);
            var animator = body.gameObject.AddComponent<Animator>();
            // Every bone is named after its enum value and starts at (0, 1, 0) under Body.
            foreach (HumanBodyBones bone in Enum.GetValues(typeof(HumanBodyBones))) Make(bone.ToString(), body, 0f, 1f, 0f);
            var cup = Make("Cup", null, 0.4f, 1.2f, 0.5f);

            var agent = MotionHandler.GetIKAgent(player,
                data => Console.WriteLine($"Humanoid agent: success {data.Success} {data.Error}"));
            var hand = agent.StartHandIK(HandType.Right, cup);
            var look = agent.LookFollow(cup.gameObject);
            MonoBehaviour.PlayFrame();
            Console.WriteLine($"Right hand at {hand.Hand.position}, the cup at {cup.position}");
            Console.WriteLine($"Head looks along {animator.GetBoneTransform(HumanBodyBones.Head).rotation * Vector3.forward} at {look.Target.name}");
            Console.WriteLine($"Humanoid stopped: {agent.Stop()}");

            var dog = new GameObject("Dog");
            dog.AddComponent<Animator>();
            var legs = new List<Transform>[4];
            for (var i = 0; i < legs.Length; i++)
            {
                // Legs 0 and 1 are fore legs at z 1, and legs 2 and 3 hind legs at z 0. i % 2 puts
                // the left legs at x 0 and the right at x 1, the order AnimalIK.Legs keeps.
                var hip = Make($"Leg{i}", dog.transform, i % 2, 0.8f, i < 2 ? 1f : 0f);
                legs[i] = new List<Transform> { hip, Make($"Foot{i}", hip, i % 2, 0.3f, i < 2 ? 1f : 0f) };
            }

            var animal = MotionHandler.GetAnimalIKAgent(dog,
                data => Console.WriteLine($"Animal agent: success {data.Success} {data.Error}"));
            var ground = animal.StartGroundIK();
            ground.SetBones(Make("Pelvis", dog.transform, 0.5f, 0.8f, 0f), Make("Spine", dog.transform, 0.5f, 0.8f, 0.8f),
                Make("Head", dog.transform, 0.5f, 1f, 1.2f), legs[0], legs[1], legs[2], legs[3]);
            Console.WriteLine($"Animal ground IK started: {ground.Start()}");
            MonoBehaviour.PlayFrame();
            // The foot is the last transform of its leg, the one Place moves. The ray starts at y
            // 1.3 and reaches down to -0.7. With weight 1 and a hit at the floor's height 0, the
            // rise is 0 - 0.3 = -0.3, so 0.00 is printed.
            Console.WriteLine($"Fore left foot height {legs[0][1].position.y:F2} (was 0.30)");
            Console.WriteLine($"Animal stopped: {animal.Stop()}");
        }
    }
}
