/*
 * A popup layer that places itself 380 units up on the y axis and shows itself as soon as it is
 * initialized; declining hides the layer through the scene manager.
 */
using DG.Tweening;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Battle
{
    public class BattleInvitationConfirmLayer : LayerManager
    {
        public UILabel title;

        protected override Vector3 GetInitPosition()
        {
            return new Vector3(0, 380f);
        }

        public override void Initialize(object[] param)
        {
            base.Initialize(param);
            Show();
        }

        private void Show()
        {
            Show(null, null);
        }

        private void DenyBattle()
        {
            SceneManager.instance.HideLayer(null);
        }

        private void AcceptBattle()
        {

        }
    }
}
