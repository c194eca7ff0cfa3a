/*
 * Splash sequence: the animator object is hidden on Awake and shown in Start. Once layer 0's
 * current state reaches normalized time 1, the Intro scene is loaded.
 */
using UnityEngine;
using System.Collections;


public class CI : MonoBehaviour
{
	[SerializeField]
	public GameObject 	lineObject;
	
	[SerializeField]
	public Animator		valvadorAnimator;
    

	private void Awake()
	{
		valvadorAnimator.gameObject.SetActive( false );
	}
	
	private IEnumerator Start() 
	{
		valvadorAnimator.gameObject.SetActive( true );
    	
		while (valvadorAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime < 1.0f) 
		{
			yield return null;
		}
		
		SingletonGameobject<MainController>.instance.LoadScene("Intro");
	}
}
