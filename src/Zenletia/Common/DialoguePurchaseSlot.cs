/*
 * Dialogue base whose SetPrice does nothing until a subclass overrides it.
 */
using UnityEngine;


namespace Zenletia.Common
{
	public class DialoguePurchaseSlot : DialogueWindowBase
	{
		public virtual void SetPrice( double priceBefore, double priceAfter )
		{
			
		}
	}
}
