/*
 * A popup component whose only behavior is destroying its own GameObject via NGUITools.Destroy.
 */
using UnityEngine;
using Zenletia.Common;
using DG.Tweening;
using Zenletia.Support;
using Zenletia.Spirit;
using Zenletia.Common.PhotoEdit;

namespace Zenletia.Spirit
{
	public class SpiritNoticePopup : MonoBehaviour{

        public void Destroy()
        {
            NGUITools.Destroy(gameObject);
        }
	}
}
