/*
 * Checks the humanoid IK agent: how it reports errors, and how each effect (look, ground, hand,
 * point, interaction, hold, ride) moves or turns named bones over played frames and stops. Every
 * humanoid from Scene stands all its bones at one point, so a target's direction from that point
 * gives each expected forward vector and each weight gives a fraction of the gap. Because the
 * scene is shared and never cleared, tests reset bones by hand before frames whose results they
 * check.
 */
using System.IO;
using DrateRio.IK;
using UnityEngine;
using Xunit;
using static DrateRio.Tests.Scene;

namespace DrateRio.Tests
{
    public class HumanoidTests
    {
        [Fact]
        public void GetIKAgentReportsSuccessAndEachError()
        {
            FinishData result = default;
            Assert.NotNull(MotionHandler.GetIKAgent(Humanoid(out _), data => result = data));
            Assert.True(result.Success);

            Assert.Null(MotionHandler.GetIKAgent(null, data => result = data));
            Assert.Equal("gameObject is null", result.Error);
            Assert.Null(MotionHandler.GetIKAgent(new GameObject("Empty"), data => result = data));
            Assert.Equal("animator is null", result.Error);

            var animal = new GameObject("Animal");
            animal.AddComponent<Animator>();
            Assert.Null(MotionHandler.GetIKAgent(animal, data => result = data));
            Assert.Equal("IK Init Error", result.Error);
            Assert.Null(animal.GetComponent<AvatarIK>());
        }

        [Fact]
        public void EffectsMadeWithoutAnObjectRefuseEveryCall()
        {
            // Effects built around a null object return false from every call tried here.
            var aim = Prop(1f, 0f, 0f);
            Assert.False(new HandIKDatas(null, HandType.Right).Start(aim.transform));
            Assert.False(new GroundIKDatas(null).Start());
            Assert.False(new LookAtIKDatas(null).LookFollow(aim));
            Assert.False(new RideIKDatas(null).TargetRestore());
        }

        [Fact]
        public void LookFollowOriginalTurnsHeadFullyEyesHalfAndStops()
        {
            var agent = Agent(out var animator);
            var head = animator.GetBoneTransform(HumanBodyBones.Head);
            // The aim lies along +x from the bones at the origin, so a fully turned bone faces
            // (1,0,0); the eye's expected (0.7071,0,0.7071) is halfway, 45 degrees.
            var look = agent.LookFollow(Prop(5f, 0f, 0f));
            MonoBehaviour.PlayFrame();
            Near(new Vector3(1f, 0f, 0f), Forward(head));
            Near(Vector3.forward, Forward(animator.GetBoneTransform(HumanBodyBones.Spine)));
            Near(new Vector3(0.7071f, 0f, 0.7071f), Forward(animator.GetBoneTransform(HumanBodyBones.LeftEye)));

            Assert.True(look.SetWeight(1f, 1f, 0f, 0f));
            // The head still faces +x from the frame before, so it is reset to make the next
            // assertion reflect only the new weights.
            head.rotation = Quaternion.identity;
            MonoBehaviour.PlayFrame();
            Near(Vector3.forward, Forward(head));
            Near(new Vector3(1f, 0f, 0f), Forward(animator.GetBoneTransform(HumanBodyBones.Spine)));

            // After StopLookIK the old object's later SetWeight has no effect: the reset head
            // stays forward.
            Assert.True(agent.StopLookIK());
            look.SetWeight(1f);
            MonoBehaviour.PlayFrame();
            Near(Vector3.forward, Forward(head));
        }

        [Fact]
        public void LookFollowExTurnsMaskedBonesByRangeAndKeepsEyes()
        {
            var agent = Agent(out var animator);
            var aim = Prop(5f, 0f, 0f);
            // The third argument set to true leaves eyes and head forward while the neck turns
            // part way toward +x.
            var look = agent.LookFollow(aim, LookAtIKType.Ex, true);
            MonoBehaviour.PlayFrame();
            Near(new Vector3(0.4540f, 0f, 0.8910f), Forward(animator.GetBoneTransform(HumanBodyBones.Neck)));
            Near(Vector3.forward, Forward(animator.GetBoneTransform(HumanBodyBones.LeftEye)));
            Near(Vector3.forward, Forward(animator.GetBoneTransform(HumanBodyBones.Head)));

            // Agent reassigns animator, so the bone lookups below read the second humanoid, not
            // the first.
            var neck = Agent(out animator).LookFollow(aim, LookAtIKType.Ex);
            Assert.True(neck.SetMask(true, false, true, true) && neck.SetRange(1f, 1f, 1f, 1f));
            MonoBehaviour.PlayFrame();
            Near(new Vector3(1f, 0f, 0f), Forward(animator.GetBoneTransform(HumanBodyBones.RightEye)));
            Near(Vector3.forward, Forward(animator.GetBoneTransform(HumanBodyBones.Neck)));

            // A null target ends the turn: the eye, reset by hand, stays forward after the frame.
            neck.LookFollow(null, LookAtIKType.Ex);
            animator.GetBoneTransform(HumanBodyBones.RightEye).rotation = Quaternion.identity;
            MonoBehaviour.PlayFrame();
            Near(Vector3.forward, Forward(animator.GetBoneTransform(HumanBodyBones.RightEye)));
        }

        [Fact]
        public void SetTransitionalMovesTheLookPointOverTimeOrAtSpeed()
        {
            var agent = Agent(out var animator);
            var head = animator.GetBoneTransform(HumanBodyBones.Head);
            var look = agent.LookFollow(Prop(5f, 0f, 5f));
            MonoBehaviour.PlayFrame();
            Assert.False(look.SetTransitional(TransitionalType.Time, -1f));
            // A negative time is refused above, while a one-second transition is accepted here.
            Assert.True(look.SetTransitional(TransitionalType.Time, 1f));
            look.LookFollow(Prop(-5f, 0f, 5f));
            // Half the transition time moves the look point from (5,0,5) halfway to (-5,0,5), that
            // is to (0,0,5), so the head faces straight forward.
            MonoBehaviour.PlayFrame(0.5f);
            Near(Vector3.forward, Forward(head));

            look.SetTransitional(TransitionalType.Speed, 5f);
            // At speed 5 for 0.5 seconds the point moves 2.5 units, from (0,0,5) to (-2.5,0,5),
            // which normalises to the expected (-0.4472,0,0.8944).
            MonoBehaviour.PlayFrame(0.5f);
            Near(new Vector3(-0.4472f, 0f, 0.8944f), Forward(head));
        }

        [Fact]
        public void GroundIKPutsFeetOnTheHighestFloorOfItsLayers()
        {
            // Bones stand at height 50, above the floors at 49.5 and 49.8 and below the animal
            // test's floor at 100.
            var agent = Agent(out var animator, 50f);
            var foot = animator.GetBoneTransform(HumanBodyBones.LeftFoot);
            Prop(0f, 49.5f, 0f).AddComponent<Collider>().gameObject.layer = 3;
            Prop(0f, 49.8f, 0f).AddComponent<Collider>().gameObject.layer = 4;
            Assert.Equal(~0, agent.StartGroundIK().Layers.value);
            MonoBehaviour.PlayFrame();
            // With every layer allowed the higher floor, 49.8 on layer 3's neighbour layer 4, is
            // the one the foot reaches.
            Assert.Equal(49.8f, foot.position.y, 3);

            // Masking to layer 3 leaves only the floor at 49.5, and the foot is lifted back to 50
            // first so the result comes from this frame.
            Assert.Equal(1 << 3, agent.StartGroundIK(1 << 3).Layers.value);
            foot.position = new Vector3(0f, 50f, 0f);
            MonoBehaviour.PlayFrame();
            Assert.Equal(49.5f, foot.position.y, 3);

            Assert.True(agent.StopGroundIK());
            foot.position = new Vector3(0f, 50f, 0f);
            MonoBehaviour.PlayFrame();
            Assert.Equal(50f, foot.position.y, 3);
        }

        [Fact]
        public void HandIKFollowsByWeightAndStopsAfterASecondStart()
        {
            var agent = Agent(out var animator);
            var target = Prop(1f, 2f, 3f);
            target.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            agent.StartHandIK(HandType.Right, target.transform);
            // Two starts on the same hand and target give back an object whose Hand is the
            // right-hand bone.
            var hand = agent.StartHandIK(HandType.Right, target.transform);
            Assert.Same(animator.GetBoneTransform(HumanBodyBones.RightHand), hand.Hand);
            MonoBehaviour.PlayFrame();
            Near(target.transform.position, hand.Hand.position);
            // The target's 90 degree yaw turns forward from +z to +x, which the hand is expected
            // to match.
            Near(new Vector3(1f, 0f, 0f), Forward(hand.Hand));

            hand.SetWeight(0.5f, 0f);
            target.transform.position = new Vector3(3f, 2f, 3f);
            MonoBehaviour.PlayFrame();
            // At weight 0.5 the hand goes halfway from (1,2,3) to the moved target (3,2,3), giving
            // (2,2,3).
            Near(new Vector3(2f, 2f, 3f), hand.Hand.position);

            Assert.True(agent.StopHandIK(HandType.Right));
            agent.StartHandIK(HandType.Left, new Vector3(0f, 5f, 0f), Quaternion.identity);
            var left = agent.StartHandIK(HandType.Left, new Vector3(0f, 1f, 0f), Quaternion.identity);
            MonoBehaviour.PlayFrame();
            // The second left-hand start, at (0,1,0), wins over the first at (0,5,0), while the
            // stopped right hand stays at (2,2,3).
            Near(new Vector3(0f, 1f, 0f), left.Hand.position);
            Near(new Vector3(2f, 2f, 3f), hand.Hand.position);

            Assert.True(agent.StopHandIK(HandType.Left));
            left.Hand.position = Vector3.zero;
            MonoBehaviour.PlayFrame();
            Near(Vector3.zero, left.Hand.position);
        }

        [Fact]
        public void PointIKTurnsMaskedArmBonesAndFingerAndStopsAfterASecondFollow()
        {
            var agent = Agent(out var animator);
            var aim = Prop(5f, 0f, 0f);
            var point = agent.PointFollow(HandType.Left, aim);
            MonoBehaviour.PlayFrame();
            // Only the left side turns toward +x; the right shoulder stays forward.
            Near(new Vector3(1f, 0f, 0f), Forward(animator.GetBoneTransform(HumanBodyBones.LeftShoulder)));
            Near(new Vector3(1f, 0f, 0f), Forward(animator.GetBoneTransform(HumanBodyBones.LeftIndexProximal)));
            Near(Vector3.forward, Forward(animator.GetBoneTransform(HumanBodyBones.RightShoulder)));

            var hand = animator.GetBoneTransform(HumanBodyBones.LeftHand);
            var finger = animator.GetBoneTransform(HumanBodyBones.LeftIndexProximal);
            // Hand and finger are reset so the next assertions show whether the new mask turns
            // them in this frame.
            hand.rotation = finger.rotation = Quaternion.identity;
            point = agent.PointFollow(HandType.Left, aim, false);
            Assert.True(point.SetBoneMask(true, true, true, false, true));
            MonoBehaviour.PlayFrame();
            Near(Vector3.forward, Forward(hand));
            Near(Vector3.forward, Forward(finger));

            // After StopPointIK a later mask change does not turn the hand again.
            Assert.True(agent.StopPointIK(HandType.Left));
            point.SetBoneMask(true, true, true, true, true);
            MonoBehaviour.PlayFrame();
            Near(Vector3.forward, Forward(hand));
        }

        [Fact]
        public void InteractionMovesBothHandsCountsTimeAndDrawsBones()
        {
            var agent = Agent(out var animator);
            var target = Prop(0f, 1f, 0f);
            var interaction = agent.StartInteraction(target);
            Assert.True(interaction.SetWeight(0.5f) && interaction.DisplayBone(true));
            var console = new StringWriter();
            var output = System.Console.Out;
            System.Console.SetOut(console);
            MonoBehaviour.PlayFrame(0.1f);
            interaction.DisplayBone(false);
            MonoBehaviour.PlayFrame(0.1f);
            System.Console.SetOut(output);

            // Four lines are drawn in total, over the one frame with bone display on.
            Assert.Equal(4, console.ToString().Split("DrawLine").Length - 1);
            // Both hands start at 0 and the target is at height 1; at weight 0.5 over two frames,
            // halving the gap each frame gives 0.5, then 0.75.
            Near(new Vector3(0f, 0.75f, 0f), animator.GetBoneTransform(HumanBodyBones.LeftHand).position);
            Near(new Vector3(0f, 0.75f, 0f), animator.GetBoneTransform(HumanBodyBones.RightHand).position);
            Assert.Same(target.transform, interaction.InteractionTarget.Target);
            Assert.True(interaction.ActivateData.Active);
            // The active time sums both frames of 0.1.
            Assert.Equal(0.2f, interaction.ActivateData.Time, 3);

            Assert.True(agent.StopInteractionIK());
            Assert.False(interaction.ActivateData.Active);
        }

        [Fact]
        public void HoldHalvesTheGapEachPassSpreadsThumbsAndFreesOneHand()
        {
            var agent = Agent(out var animator);
            var left = animator.GetBoneTransform(HumanBodyBones.LeftHand);
            var right = animator.GetBoneTransform(HumanBodyBones.RightHand);
            var cup = Prop(4f, 0f, 0f);
            agent.HandHold(cup, HandType.Left);
            var hold = agent.HandHold(cup);
            MonoBehaviour.PlayFrame();
            // The left hand goes from the origin halfway to the cup at (4,0,0).
            Near(new Vector3(2f, 0f, 0f), left.position);

            // Precision 0 is refused, while 2 is accepted on the next line.
            Assert.False(hold.SetPrecision(0));
            Assert.True(hold.SetPrecision(2) && hold.SetThumbSpread(30f, -30f));
            MonoBehaviour.PlayFrame();
            // With precision 2 the gap is halved twice per frame: from (2,0,0) to 3, then 3.5.
            Near(new Vector3(3.5f, 0f, 0f), right.position);
            // The left thumb's expected forward is 30 degrees toward +x, matching the spread of
            // 30.
            Near(new Vector3(0.5f, 0f, 0.8660f), Forward(animator.GetBoneTransform(HumanBodyBones.LeftThumbProximal)));

            Assert.True(agent.StopHoldIK(HandType.Left));
            left.position = right.position = Vector3.zero;
            MonoBehaviour.PlayFrame();
            Near(Vector3.zero, left.position);
            // With the left hand freed it stays at the origin, while the right hand, from the
            // origin, is halved twice to 2, then 3.
            Near(new Vector3(3f, 0f, 0f), right.position);

            Assert.True(hold.StopHold());
            MonoBehaviour.PlayFrame();
            // After StopHold the right hand stays where the last frame left it.
            Near(new Vector3(3f, 0f, 0f), right.position);
        }

        [Fact]
        public void RidingMovesLegsToTargetsByWeightAndRestoresTargets()
        {
            var agent = Agent(out var animator);
            var targets = new Transform[7];
            // Target i stands at (i,1,0): the first is expected to take the hips and the last the
            // right foot.
            for (var i = 0; i < targets.Length; i++) targets[i] = Prop(i, 1f, 0f).transform;
            var ride = agent.Riding(targets[0], targets[1], targets[2], targets[3], targets[4], targets[5], targets[6]);
            MonoBehaviour.PlayFrame();
            Near(targets[0].position, animator.GetBoneTransform(HumanBodyBones.Hips).position);
            Near(targets[6].position, animator.GetBoneTransform(HumanBodyBones.RightFoot).position);

            Assert.True(ride.SetWeight(0.5f));
            targets[6].position = new Vector3(8f, 1f, 0f);
            MonoBehaviour.PlayFrame();
            // At weight 0.5 the foot goes halfway from (6,1,0) to the moved target (8,1,0), giving
            // (7,1,0).
            Near(new Vector3(7f, 1f, 0f), animator.GetBoneTransform(HumanBodyBones.RightFoot).position);
            Assert.True(ride.TargetRestore());
            // TargetRestore puts the moved target back at its starting point, (6,1,0).
            Near(new Vector3(6f, 1f, 0f), targets[6].position);

            Assert.True(agent.StopRideIK());
            targets[0].position = Vector3.zero;
            MonoBehaviour.PlayFrame();
            // After StopRideIK moving the first target does not move the hips.
            Near(new Vector3(0f, 1f, 0f), animator.GetBoneTransform(HumanBodyBones.Hips).position);
        }

        [Fact]
        public void StopEndsEveryEffectAndTheNextStartBuildsAfresh()
        {
            var agent = Agent(out var animator);
            var hand = animator.GetBoneTransform(HumanBodyBones.RightHand);
            var target = Prop(1f, 0f, 0f);
            agent.StartHandIK(HandType.Right, target.transform);
            agent.LookFollow(target);
            // Stop before any frame leaves the hand at the origin and the head forward.
            Assert.True(agent.Stop());
            MonoBehaviour.PlayFrame();
            Near(Vector3.zero, hand.position);
            Near(Vector3.forward, Forward(animator.GetBoneTransform(HumanBodyBones.Head)));

            // A start after Stop builds a new effect that reaches its target in one frame.
            agent.StartHandIK(HandType.Right, target.transform);
            MonoBehaviour.PlayFrame();
            Near(target.transform.position, hand.position);
        }
    }
}
