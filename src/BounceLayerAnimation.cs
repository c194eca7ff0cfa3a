/*
 * Plays an entrance animation. Top and bottom objects each drop from an offscreen Y to a landing
 * Y, squash, settle and stretch, while center objects pop in by scale afterwards. Start first
 * removes the TweenPosition components already on this object, then attaches new tweens whose
 * delays chain the steps in time.
 */
using UnityEngine;
using Zenletia.Common;

public class BounceLayerAnimation : MonoBehaviour
{
	[SerializeField]
	public GameObject[]	topObjects;
	
	[SerializeField]
	public GameObject[]	centerObjects;
	
	[SerializeField]
	public GameObject[]	bottomObjects;
	
	
	private enum ObjectPosition
	{
		TOP,
		BOTTOM
	}
	
	/// <summary>
	/// Each array holds the start Y, the first landing Y and the settled Y: top goes 300 to -613
	/// then -560, bottom goes -1200 to -627 then -700.
	/// </summary>
	private readonly float[] topBasePosition = new float[]{ 300f, -613f, -560f};
	private readonly float[] bottomBasePosition = new float[]{ -1200, -627, -700f };


	private void Awake()
	{
		
	}
	
	void Start()
	{		
		TweenPosition[] ts = base.gameObject.GetComponents<TweenPosition>();
		foreach( var t in ts )
		{
			Destroy(t);
		}
		
		AddShrinkAnimation(topObjects, ObjectPosition.TOP);
		AddCenterAnimation(centerObjects);
		AddShrinkAnimation(bottomObjects, ObjectPosition.BOTTOM);
	}
	
	private void AddCenterAnimation(GameObject[] gameObjects)
	{
		if(gameObjects == null || gameObjects.Length <= 0) return;
		
		var tweenScales = new TweenScale[gameObjects.Length];
		for(int i = 0; i < gameObjects.Length; ++i)
		{
			tweenScales[i] = gameObjects[i].AddComponent<TweenScale>();
			// Scale is zeroed before the tween starts so the object stays hidden through the 0.6 s
			// delay. It finishes growing at 1.1 s, after the 0.8 s shrink chain.
			gameObjects[i].transform.localScale = Vector3.zero;
			
			tweenScales[i].delay = 0.6f;
			tweenScales[i].duration = 0.5f;
			tweenScales[i].from = new Vector3(0f, 0f, 0f);
			tweenScales[i].to = new Vector3(1f, 1f, 1f);
			tweenScales[i].method = UITweener.Method.BounceIn;
		}
	}
	
	private void AddShrinkAnimation(GameObject[] gameObjects, ObjectPosition objectPosition)
	{
		if(gameObjects == null || gameObjects.Length <= 0) return;
		
		float[] basePositions;
		switch( objectPosition )
		{
			case ObjectPosition.TOP:
				basePositions = topBasePosition;
				break;
			case ObjectPosition.BOTTOM:
				basePositions = bottomBasePosition;
				break;
			default:
				return;
		}
		
		foreach( GameObject gameObject in gameObjects )
		{
			TweenPosition p1 = gameObject.AddComponent<TweenPosition>();
			p1.duration = 0.3f;
			// A start tangent of tan(20°) and an end tangent of tan(70°) make the drop begin
			// slowly and finish fast. X and Z are forced to 0.
			p1.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, Mathf.Tan(20f * Mathf.Deg2Rad)), new Keyframe(1, 1, Mathf.Tan(70f * Mathf.Deg2Rad), 0));
			p1.from = new Vector3(0f, basePositions[0], 0f);
			p1.to = new Vector3(0f, basePositions[1], 0f);


			TweenScale t1 = gameObject.AddComponent<TweenScale>();
			t1.duration = 0.2f;
			t1.delay = p1.duration;
			t1.from = new Vector3(1f, 1f, 1f);
			t1.to = new Vector3(1f, 0.8f, 1f);
			// The curve goes 0 to 1 and back to 0, so Y squashes to 0.8 halfway and returns to
			// full height.
			t1.animationCurve = new AnimationCurve(new Keyframe(0,0,0,0), new Keyframe(0.5f,1,0,0), new Keyframe(1,0,0,0));


			TweenPosition p2 = gameObject.AddComponent<TweenPosition>();
			// The chained delays give p1 0-0.3 s, t1 0.3-0.5 s, p2 0.5-0.6 s and t2 0.6-0.8 s.
			p2.delay = t1.delay + t1.duration;
			p2.duration = 0.1f;
			p2.from = p1.to;
			p2.to = new Vector3(0f, basePositions[2], 0f);


			TweenScale t2 = gameObject.AddComponent<TweenScale>();
			t2.delay = p2.delay + p2.duration;
			t2.duration = 0.2f;
			t2.from = new Vector3( 1f, 1f, 1f );
			t2.to = new Vector3(1f, 1.1f, 1f);
			t2.animationCurve = new AnimationCurve(new Keyframe(0,0,0,0), new Keyframe(0.33f,1,0,0), new Keyframe(0.66f,-0.3f,0,0), new Keyframe(1,0,0,0));
		}
	}
}
