/*
 * Emits radial particle bursts from the attached particle system on a timer. Fire sets how many
 * bursts to emit and how far apart they are. Update emits a ring each time the scheduled time
 * passes and counts the bursts down until firing stops.
 */
using UnityEngine;

public class BaramCustomizedParticle : MonoBehaviour 
{
	private ParticleSystem	particle			= null;

	private bool			isFiring			= false;
	private float			emitTime			= 0.0f;

	private int				count				= -1;
	private float			delay				= 1;

	void Awake()
	{
		particle = GetComponent<ParticleSystem>();
	}
	
	void OnEnable()
	{
	}

	void Update()
	{
		if(isFiring && particle != null)
		{
			if(Time.time >= emitTime)
			{
				for (int i = 0; i <= 360; i += 36) 
				{
					
					Vector3 pos = new Vector3(0.01F * Mathf.Cos (i * Mathf.Deg2Rad), 0.01F * Mathf.Sin (i * Mathf.Deg2Rad), 0);
					
					ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
					emitParams.position = pos;
					// Velocity is the 0.01 offset scaled by 80, so each particle moves outward at
					// 0.8 units per second.
					emitParams.velocity = pos*80;
					emitParams.startSize = 0.06f;
					emitParams.startLifetime = 1f;
                    emitParams.startColor = Color.white;
					
					particle.Emit (emitParams, 1);
				}
				
				emitTime = Time.time + delay;

				// Fire(3, 0.5f) emits at t, t+0.5 and t+1. The default count of -1 is never
				// decremented, so it repeats forever.
				if( count > 0 )
				{
					--count;
					if( count == 0 )
						isFiring = false;
				}
				
			}
		}
	}
	
	public void Fire( int fireCount = -1, float fireDelay = 1.0f )
	{
		count = fireCount;
		delay = fireDelay;
		emitTime = Time.time;

		if( count == 0 )
			return;

		isFiring = true;
	}
}
