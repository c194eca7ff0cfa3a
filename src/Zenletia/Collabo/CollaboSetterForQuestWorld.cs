/*
 * Activates the Collabo child and hides Normal when the quest world map type counts as a
 * collaboration, and does the reverse otherwise. The choice is made once, on Awake.
 */
using UnityEngine;

using Zenletia.Support;

namespace Zenletia.Collabo
{
	public class CollaboSetterForQuestWorld : MonoBehaviour
	{
		private GameObject collabo;
		private GameObject normal;
		
		private void Awake()
		{
			SetRefObject();
			SetCollaboImage();
		}
		
		private void SetRefObject()
		{
			collabo = transform.Find("Collabo").gameObject;
			normal = transform.Find("Normal").gameObject;
		}
		
		private void SetCollaboImage()
		{
			if(ZenleTiaUtils.IsQuestWorldMapTypeCollabo() == true)
			{
				collabo.SetActive(true);
				normal.SetActive(false);
			}
			else
			{
				collabo.SetActive(false);
				normal.SetActive(true);
			}
		}
	}
}
