/*
 * On Awake, activates the Collabo child and hides Normal when the shared collaboration flag is
 * set, and does the reverse otherwise. The flag is read only this once.
 */
using UnityEngine;

using Zenletia.Support;

namespace Zenletia.Collabo
{
	public class CollaboSetter : MonoBehaviour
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
			if(SharedData.instance.collaboEventAvailable == true)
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
