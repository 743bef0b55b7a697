using System.Collections.Generic;
using DrateRio.IK;
using UnityEngine;
using Xunit;
using static DrateRio.Tests.Scene;

namespace DrateRio.Tests
{
    public class AnimalTests
    {
        class Data : ILimbIKData, IGrounderQuadrupedData
        {
            public float Weight { get; set; }
            public float MaxStep { get; set; }
        }

        [Fact]
        public void GetAnimalIKAgentReportsSuccessAndEachError()
        {
            FinishData result = default;
            var dog = new GameObject("Dog");
            dog.AddComponent<Animator>();
            // The callback overwrites result on each call, so every assertion checks only the call
            // just before it.
            Assert.NotNull(MotionHandler.GetAnimalIKAgent(dog, data => result = data));
            Assert.True(result.Success);
            Assert.Null(MotionHandler.GetAnimalIKAgent(null, data => result = data));
            Assert.Equal("gameObject is null", result.Error);
            Assert.Null(MotionHandler.GetAnimalIKAgent(new GameObject("Empty"), data => result = data));
            Assert.Equal("animator is null", result.Error);
        }

        [Fact]
        public void GroundIKPlacesFeetByWeightWithinMaxStepAndMovesTheBody()
        {
            var dog = new GameObject("Dog");
            dog.AddComponent<Animator>();
            Prop(0f, 100f, 0f).AddComponent<Collider>();
            var pelvis = Prop(0f, 100.5f, 0f).transform;
            var spine = Prop(0f, 100.5f, 0f).transform;
            var head = Prop(0f, 100.5f, 0f).transform;
            var legs = new List<Transform>[4];
            for (var i = 0; i < legs.Length; i++) legs[i] = new List<Transform> { Prop(0f, i < 2 ? 100.2f : 100.4f, 0f).transform };
            var agent = MotionHandler.GetAnimalIKAgent(dog);

            var ground = agent.StartGroundIK();
            // Start is refused before bones and data are set, and the next two lines show a null
            // pelvis and an empty leg list each refused.
            Assert.False(ground.Start());
            Assert.False(ground.SetBones(null, spine, head, legs[0], legs[1], legs[2], legs[3]));
            Assert.False(ground.SetBones(pelvis, spine, head, new List<Transform>(), legs[1], legs[2], legs[3]));
            Assert.True(ground.SetBones(pelvis, spine, head, legs[0], legs[1], legs[2], legs[3]));
            Assert.False(ground.SetLimbIK(null));
            Assert.True(ground.SetLimbIK(new Data { Weight = 0.5f }));
            Assert.True(ground.SetGrounderQuadruped(new Data { MaxStep = 0.5f }));
            Assert.True(ground.Start());
            MonoBehaviour.PlayFrame();
            // At weight 0.5 each leg is expected halfway to the floor at 100: front legs from
            // 100.2 to 100.1, back legs from 100.4 to 100.2.
            Assert.Equal(100.1f, legs[0][0].position.y, 3);
            Assert.Equal(100.2f, legs[3][0].position.y, 3);
            Assert.Equal(100.3f, pelvis.position.y, 3);
            Assert.Equal(100.4f, head.position.y, 3);

            ground.SetGrounderQuadruped(new Data { MaxStep = 0.05f });
            MonoBehaviour.PlayFrame();
            Assert.Equal(100.1f, legs[0][0].position.y, 3);

            ground.SetGrounderQuadruped(new Data { MaxStep = 1f });
            Assert.True(agent.StopGroundIK());
            MonoBehaviour.PlayFrame();
            Assert.Equal(100.1f, legs[0][0].position.y, 3);
            // A later StartGroundIK call reports the mask set through an earlier one, so the
            // setting outlives the call that made it.
            Assert.True(agent.StartGroundIK().SetLayers(1 << 5));
            Assert.Equal(1 << 5, agent.StartGroundIK().Layers.value);
            Assert.True(agent.Stop());
        }
    }
}
