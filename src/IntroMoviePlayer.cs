using UnityEngine;
using System.Collections;
using System;

public class IntroMoviePlayer : MonoBehaviour {
	public GameObject[] cuts;

	public UILabel skipText;

	public UIPanel introTextPanel;
	public UISprite introTextSprite1;
	public UISprite introTextSprite2;
	public UISprite	localize_Sprite1;

	string stotySpriteName_Jap = "sc01_text_ja";
	string stotySpriteName_Eng = "sc01_text_en";
	string stotySpriteName_Tw = "sc01_text_tw";
	
	public AudioClip[] soundEffects;

	[HideInInspector]
	public Action<bool> OnMovieComplete;
	
	private bool isPlaying = false;

	private bool canSkip = false;

	private AudioSource audioSource;
	public GameObject	bgm;

	private bool isAudioFading = false;

	private float fadingFrom;
	private float fadingTo;
	private float fadingTime;

	private Camera[] cameras;

	void Awake()
	{
		// Keeps the player, its cuts and the text panel hidden until PlayMovie activates it,
		// unless playback has already begun.
		if ( false == isPlaying) 
		{
			EnableCuts(false);
			gameObject.SetActive( false);
			introTextPanel.gameObject.SetActive( false);

			if ( skipText != null) skipText.gameObject.SetActive(false);
		}
		
		SystemLanguage language = Application.systemLanguage;

		switch ( language)
		{
		case SystemLanguage.Japanese:
			localize_Sprite1.spriteName		= stotySpriteName_Eng;
			break;
		default:
			localize_Sprite1.spriteName		= stotySpriteName_Eng;
			break;
		}

		localize_Sprite1.MakePixelPerfect ();
		cameras = gameObject.GetComponentsInChildren<Camera> ();
	}

	public void PlayMovie()
	{
		isPlaying = true;
		
		if ( skipText != null)
		{
			// Skipping is allowed only once this PlayerPrefs key exists; without a skipText label,
			// canSkip stays false.
			if ( PlayerPrefs.HasKey( "REVISIT_USER2")) {
                canSkip = true;
				skipText.gameObject.SetActive(true);
            } else
			{
                canSkip = false;
                skipText.gameObject.SetActive(false);
			}
		}

		introTextPanel.gameObject.SetActive( false);
		// Activating the object fires OnEnable, which starts the cut coroutine.
		gameObject.SetActive( true);
		bgm.SetActive(true);
	}

	void EnableCuts(bool enabled)
	{
		if (cuts == null || cuts.Length <= 0)
		{
			return;
		}

		foreach (GameObject go in cuts)
		{
			go.SetActive(enabled);
		}
	}

	void OnEnable()
	{
		StartCoroutine (PerformPlayMovie());
	}

	IEnumerator PerformPlayMovie()
	{
		EnableCuts(false);

		foreach (GameObject go in cuts)
		{
			Animator animator = go.GetComponent<Animator>();
			if (animator == null)
			{
				// A cut without an Animator ends the whole sequence, while a cut without
				// IntroCutScene is skipped and left inactive.
				break;
			}

			IntroCutScene introCutScene = go.GetComponent<IntroCutScene>();
			if (introCutScene == null)
			{
				continue;
			}

			go.SetActive(true);

			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			// Poll the first layer's state until it passes 95% of its clip; each cut is shown and
			// waited on in array order, one at a time.
			while (state.normalizedTime <= 0.95f)
			{
				state = animator.GetCurrentAnimatorStateInfo(0);

				yield return null;
			}

			// Once cut 3 has played out, after one more second every cut numbered 3 or lower is
			// sent to its "done" state.
			if (introCutScene.cutNo == 3)
			{
				yield return new WaitForSeconds(1f);
				ChangeSceneStateDone(introCutScene.cutNo);
			}
		}
	}

	void ChangeSceneStateDone(int cutNo)
	{
		foreach (GameObject go in cuts)
		{
			Animator animator = go.GetComponent<Animator>();
			IntroCutScene introCutScene = go.GetComponent<IntroCutScene>();
			if (animator == null || introCutScene == null)
			{
				continue;
			}

			if (introCutScene.cutNo <= cutNo) 
			{
                animator.Play("done");
			}
		}
	}
	
	void OnIntroCutSceneComplete(int cutNo)
	{
		// Compares against the array length, so the last cut's cutNo has to equal cuts.Length for
		// the end to trigger.
		if (cutNo == cuts.Length) {
			StopBackgroundMusic();
			StartCoroutine (ShowLastText ());
		}
	}

	void OnPlayAnimationSound(int index)
	{
		if (0 <= index && index < soundEffects.Length) {
			SoundManager.instance.PlayAudioClip(soundEffects[index], 1f, 1f, false);
		}
	}

	IEnumerator ShowLastText()
	{
		if (OnMovieComplete != null) {
			OnMovieComplete(false);
		}

		HideCameras ();
		
		// Cameras go off at once and the object stays active for two more seconds.
		yield return new WaitForSeconds (2f);

		gameObject.SetActive (false);
	}

	private void PlayBackgroundMusic()
	{
		if ( SoundManager.instance.isEnableBGM())
		{
			audioSource = bgm.GetComponent<AudioSource> ();
			if (audioSource != null) {
				fadingFrom = 0.1f;
				fadingTo = 0.5f;
				fadingTime = Time.time;

				isAudioFading = true;

				audioSource.volume = fadingFrom;
				audioSource.Play ();
			}
		}
	}

	private void StopBackgroundMusic()
	{
		if (audioSource != null && audioSource.isPlaying) {
			fadingFrom = 1;
			fadingTo = 0;
			fadingTime = Time.time;

			// Clearing the flag leaves the volume where it is, because Update only touches the
			// volume while isAudioFading is set.
			isAudioFading = false;
		}
	}

	void Update()
	{
		if (isAudioFading && audioSource != null) {
			// The elapsed seconds act as the lerp factor, so a fade runs for one second: 0.1 to
			// 0.5 gives 0.3 at half a second.
			float t = Mathf.Clamp01(Mathf.Lerp(fadingFrom, fadingTo, Time.time - fadingTime));
			
			if (t == fadingTo) {
				isAudioFading = false;
			}
			
			audioSource.volume = t;

			if (t == 0) {
				audioSource.Stop();
			}
		}	
	}

	void OnPressMovie()
	{
		if( canSkip) {
			if (OnMovieComplete != null) {
				OnMovieComplete(true);
			}


			// The callback runs at once, while the object and the music stay active for one more
			// second.
			StartCoroutine (HideGameObject());
			HideCameras ();			
		}     
	}

	IEnumerator HideGameObject()
	{
		yield return new WaitForSeconds (1f);
		gameObject.SetActive (false);		bgm.SetActive(false);
	}

	void HideCameras()
	{
		if (cameras != null)
			foreach (Camera c in cameras) 
			{
				c.enabled = false;
			}
	}
}
