/*
 * Runs a repeating shine effect. Every 2.5 s Play restarts two twinkle tweens, and
 * OnCompleteTween1 swaps them for a sprite animation that Update steps through at 28 fps. After
 * the last frame a third twinkle plays, and OnCompleteTween3 hides it.
 */
using UnityEngine;
using Zenletia.Extensions;

public class ButtonEffect : MonoBehaviour
{
	private float		deltaTime	= 0.0f;
	private float		fps			= 28.0f;
	private float		delay		= 2.5f;
	private bool		isPlaying	= false;
	
	private int			index		= 9;
	
	[SerializeField]
	public UISprite		shine;
	
	[SerializeField]
	public GameObject	twinkle1;

	[SerializeField]
	public GameObject	twinkle2;

	[SerializeField]
	public GameObject	twinkle3;


	void Awake()
	{
		shine.gameObject.SetActive(false);
		twinkle1.SetActive(false);
		twinkle2.SetActive(false);
		twinkle3.SetActive(false);
	}
	
	void OnEnable()
	{
		StartShining();
	}
	
	public void StartShining()
	{
		// Cancelling first keeps repeated OnEnable calls from stacking several Play schedules.
		CancelInvoke("Play");
		InvokeRepeating( "Play", 0.3f, delay);
	}
	
	public void StopShining()
	{
		CancelInvoke("Play");
	}
	
	void Play()
	{
		deltaTime = 0.0f;
		index = 1;
		
		twinkle3.SetActive(false);
		twinkle1.SetActive(true);
		twinkle1.ResetPlayTweeners(true);
		
		twinkle2.SetActive(true);
		twinkle2.ResetPlayTweeners(true);
	}
	
	void Update()
	{
		deltaTime += Time.deltaTime;
	
		if(isPlaying == true)
		{
			float wait = 1.0f/fps;
		
			if(deltaTime > wait)
			{
				deltaTime = 0;
				shine.spriteName = string.Format("ef_scenebutton_right_{0}", index);
				index++;
			
				// OnCompleteTween1 shows frame 1, so Update shows frames 2 through 9 about 0.036 s
				// apart. After frame 9 the index is 10 and the sequence ends.
				if(index > 9)
				{
					isPlaying = false;
					shine.gameObject.SetActive(false);
					twinkle3.SetActive(true);
					twinkle3.ResetPlayTweeners(true);
				}
			}
		}
	}
	
	public void OnCompleteTween1()
	{
		twinkle1.SetActive(false);
		twinkle2.SetActive(false);
		shine.spriteName = string.Format("ef_scenebutton_right_{0}", index++);
		shine.gameObject.SetActive(true);
		isPlaying = true;
	}
	
	public void OnCompleteTween3()
	{
		twinkle3.SetActive(false);
	}
}
