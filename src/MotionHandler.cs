/*
 * Turns a character or animal GameObject into an IK facade. Both methods find the Animator,
 * initialise the matching IK handler on the Animator's GameObject, enable it and wrap that
 * GameObject. Every early exit reports an error through the optional finish callback and returns
 * null. On success the callback receives Success true before the agent is returned.
 */
using DrateRio.IK;
using UnityEngine;
using AnimalIKAgent = DrateRio.AnimalIK.IKAgent;

namespace DrateRio
{
    public static class MotionHandler
    {
        public static IKAgent GetIKAgent(GameObject go, FinishedDelegate finish = null)
        {
            if (go == null)
            {
                finish?.Invoke(new FinishData { Success = false, Error = "gameObject is null" });
                return null;
            }

            // GetComponentInChildren also checks go itself, so the Animator may sit on the root
            // object or on a child.
            var animator = go.GetComponentInChildren<Animator>();
            if (animator == null)
            {
                finish?.Invoke(new FinishData { Success = false, Error = "animator is null" });
                return null;
            }

            // From here on go is the Animator's GameObject, so the handler and every agent bind to
            // it rather than to the object passed in.
            go = animator.gameObject;
            if (!IKCore.Init(go))
            {
                finish?.Invoke(new FinishData { Success = false, Error = "IK Init Error" });
                return null;
            }

            var data = BehaviourHandlerHelper.GetHandler<AvatarIK>(go);
            if (data == null)
            {
                finish?.Invoke(new FinishData { Success = false, Error = "IK Init Error" });
                return null;
            }

            // The handler is switched on here, before the facade is handed out.
            data.Enabled = true;
            var ikData = new IKDatas(go);

            finish?.Invoke(new FinishData(true, ""));
            return ikData;
        }

        public static AnimalIKAgent GetAnimalIKAgent(GameObject go, FinishedDelegate finish = null)
        {
            if (go == null)
            {
                finish?.Invoke(new FinishData { Success = false, Error = "gameObject is null" });
                return null;
            }

            var animator = go.GetComponentInChildren<Animator>();
            if (animator == null)
            {
                finish?.Invoke(new FinishData { Success = false, Error = "animator is null" });
                return null;
            }

            go = animator.gameObject;
            // Success on this path is decided by whether the AnimalIK handler lookup below finds a
            // handler, not by the value InitAnimal returns.
            IKCore.InitAnimal(go);

            var data = BehaviourHandlerHelper.GetHandler<IK.AnimalIK>(go);
            if (data == null)
            {
                finish?.Invoke(new FinishData { Success = false, Error = "IK Init Error" });
                return null;
            }

            data.Enabled = true;
            var ikData = new AnimalIK.IKDatas(go);

            finish?.Invoke(new FinishData(true));
            return ikData;
        }
    }
}
