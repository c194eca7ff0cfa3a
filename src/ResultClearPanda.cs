/*
 * Plays a four-frame panda flip-book at 25 frames per second. When the forward run ends it
 * restarts every tweener in the list and schedules SpreadParticle. OnCompleteAnimation hides the
 * particle object and plays the frames backward; the backward run turns itself into a new forward
 * run.
 */
using UnityEngine;
using Zenletia.Extensions;

public class ResultClearPanda : MonoBehaviour 
{
	/// <summary>
	/// Highest frame number. The forward run stops after the frame with this number is shown.
	/// </summary>
	const int spriteLenth = 4;
	
	public UISprite body;
	public GameObject particle;
	public GameObject[] tweeners;
	
	float deltaTime;
	float fps = 25f;
	bool isPlaying;
	int index = 1;
	bool playDirection = true;
	
	void OnEnable()
	{
		PlayAnimation(true);
	}
	
	void PlayAnimation(bool forward)
	{
		playDirection = forward;
		if (forward) 
		{
			// The first frame is shown at once, so the timer starts at frame 02.
			index = 2;
			body.spriteName = "cl_pan_ani_01";
		}
		else 
		{
			index = 3;
			body.spriteName = "cl_pan_ani_04";
		}
		
		deltaTime = 0f;
		isPlaying = true;
	}
	
    void Update()
	{
		if (isPlaying)
		{
			deltaTime += Time.deltaTime;
			float spf = 1f / fps;
			// At most one frame advances per Update. Leftover time carries over because spf is
			// subtracted rather than reset.
			if (deltaTime > spf)
			{
				deltaTime -= spf;
				body.spriteName = string.Format("cl_pan_ani_{0:D2}", index);
				
				if (playDirection)
				{
					// Stops once index passes 4. In a forward run index goes 2, 3, 4, 5, so frames
					// 01 to 04 are all shown.
					if (++index > spriteLenth) 
					{
						isPlaying = false;
						foreach (GameObject tweener in tweeners) {
							tweener.ResetPlayTweeners(true);
						}
						Invoke("SpreadParticle", 0.1f);
					}
				}
				else
				{
					// Backward run: frames 04, 03, 02, 01 are shown, then index reaches 0 and
					// resets to 2. The forward run continues with frames 02 to 04 and stops there.
					if (--index < 1) {
						index = 2;
						playDirection = true;
					}
				}
			}
		}
	}
	
	void SpreadParticle()
	{
	}
	
	public void OnCompleteAnimation()
	{
		particle.SetActive(false);
		PlayAnimation(false);
	}
}
