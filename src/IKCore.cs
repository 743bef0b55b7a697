/*
 * Makes sure a GameObject carries an initialised IK handler: AvatarIK for humanoids, AnimalIK for
 * animals. An existing handler is reused before a new one is added.
 */
using UnityEngine;
using DrateRio.IK;

namespace DrateRio
{
    public static class IKCore
    {
        public static bool Init(GameObject datas)
        {
            if (datas == null) return false;
            var ikData = BehaviourHandlerHelper.GetHandler<AvatarIK>(datas);
            if (ikData == null) ikData = BehaviourHandlerHelper.AddHandler<AvatarIK>(datas);
            if (!ikData.Init())
            {
                // Removing the handler on failure means a later Init starts from a freshly added
                // one.
                BehaviourHandlerHelper.Destroy(ikData);
                return false;
            }

            return true;
        }

        public static bool InitAnimal(GameObject datas)
        {
            if (datas == null) return false;
            var ikData = BehaviourHandlerHelper.GetHandler<IK.AnimalIK>(datas);
            if (ikData == null) ikData = BehaviourHandlerHelper.AddHandler<IK.AnimalIK>(datas);
            if (!ikData.Init())
            {
                // Unlike Init, this path leaves the handler attached after a failed Init.
                Debug.LogWarning("Animal IK Error");
                return false;
            }

            return true;
        }
    }
}
