using System;
using DrateRio;
using DrateRio.IK;
using UnityEngine;
using Xunit;

// The stand-in engine keeps one scene for the whole run, so the tests play its frames one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrateRio.Tests
{
    /// <summary>
    /// Builds what the tests play frames on: a humanoid whose bones all stand at one point, and props.
    /// </summary>
    static class Scene
    {
        public static GameObject Humanoid(out Animator animator, float height = 0f)
        {
            var root = new GameObject("Player");
            var body = new GameObject("Body");
            body.transform.parent = root.transform;
            animator = body.AddComponent<Animator>();
            foreach (HumanBodyBones bone in Enum.GetValues(typeof(HumanBodyBones)))
            {
                var go = new GameObject(bone.ToString());
                go.transform.parent = body.transform;
                go.transform.position = new Vector3(0f, height, 0f);
            }

            return root;
        }

        public static IKAgent Agent(out Animator animator, float height = 0f)
        {
            return MotionHandler.GetIKAgent(Humanoid(out animator, height));
        }

        public static GameObject Prop(float x, float y, float z)
        {
            var go = new GameObject("Prop");
            go.transform.position = new Vector3(x, y, z);
            return go;
        }

        public static Vector3 Forward(Transform bone)
        {
            return bone.rotation * Vector3.forward;
        }

        public static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, was {actual}");
        }
    }
}
