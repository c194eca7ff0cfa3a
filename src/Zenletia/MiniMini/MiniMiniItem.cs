/*
 * Animates one icon in a bouncing row. Each Jump tweens the icon up from the baseline at a fixed
 * x, and its finish callback calls Jump again, so the bounce repeats. The first bounce is
 * staggered by index, and HighJump makes the next bounce taller and longer.
 */
using UnityEngine;

namespace Zenletia.MiniMini
{
	public class MiniMiniItem : MonoBehaviour
	{
		UISprite icon;
		
		TweenPosition tp;
		
		private int index;
		private bool isInit = false;
		private bool isJump = false;
		
		void Awake()
		{
			Transform trans = transform;
			
			icon = trans.Find("Icon").GetComponent<UISprite>();
			
			tp = GetComponent<TweenPosition>();
		}
		
		public void Init(int index, string iconName)
		{
			this.index = index;
			this.isInit = false;
			
			icon.spriteName = iconName;
		}
		
		public void Jump(float posX)
		{
			tp.ResetToBeginning();
			transform.localPosition = new Vector3(posX, 0, 0);
			
			float toPosY = 20;
			float duration = 0.5f;
			// Example: index 2 waits 0.6 seconds on its first bounce. Later bounces wait 0,
			// because the finish callback sets isInit.
			float delay = 0.2f * (index + 1);
			
			if (isJump) {
				toPosY = 80;
				duration = 1;
			}
			
			if (isInit) {
				delay = 0;
			}
			
			tp.from = new Vector3(posX, 0, 0);
			tp.to = new Vector3(posX, toPosY, 0);
			tp.duration = duration;
			tp.delay = delay;
			
			tp.SetOnFinished(() => {
				if (!isInit) {
					isInit = true;
				}
				Jump(posX);
				// The flag is cleared only after the next Jump has read it, so a HighJump call
				// affects exactly one following bounce of 80 over 1 second.
				isJump = false;
			});
			
			tp.PlayForward();
		}
		
		public void ResetInit()
		{
			isInit = false;
		}
		
		public void HighJump()
		{
			isJump = true;
		}
	}
}
