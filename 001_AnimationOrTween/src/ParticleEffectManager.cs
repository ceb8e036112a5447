/*
 * Creates particle systems for a vehicle's wheels, scrapes, impacts and bushes, stops them and
 * parents them under this object. init is called per surface index: the first call also builds the
 * default row, lower indices fill a surface row when the race needs that surface, and the last
 * index builds the scrape, impact and bush emitters. The getters return these emitters, falling
 * back to the default row where a surface row is empty. LateUpdate deactivates emitters that have
 * stopped playing.
 */
using UnityEngine;

public class ParticleEffectManager : MonoBehaviour 
{
	/// <summary>
	/// Rows are surface indices and columns are wheel slots 0 to 3; the last row holds the default
	/// effect.
	/// </summary>
	private ParticleSystem[,] particleEmitters;
	
	private ParticleSystem[] scrapeEmitters;
	private ParticleSystem impactEmitter;
	// effect for driving through bushes
	private ParticleSystem bushEmitter;
	private int defaultSurfaceIndex;
	
	private static readonly string s_impactEffectName = "DefaultImpact";
	private static readonly string s_scrapeEffectName = "scrape";
	
	void Start()
	{

	}
	
	public bool init(int particleType)
	{			
		if( particleEmitters == null )
		{
			// The default row sits at the last index but loads the front prefab of surface name 0
			// into all four wheel slots.
			defaultSurfaceIndex = CMR2Surfaces.cSurfaceCount-1;
			particleEmitters = new ParticleSystem[ CMR2Surfaces.cSurfaceCount, 4 ];
			
			// default
			for(int i = 0; i < 4; ++i)
			{
				GameObject rPrefab = (GameObject) Object.Instantiate( Resources.Load( "Prefabs/Race/ParticleData/"+CMR2Surfaces.cSurfaceNames[0]+"_FRONT" ) );
				particleEmitters[defaultSurfaceIndex, i] = rPrefab.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
				particleEmitters[defaultSurfaceIndex, i].Stop();
				particleEmitters[defaultSurfaceIndex, i].transform.localScale = Vector3.one;
				particleEmitters[defaultSurfaceIndex, i].transform.parent = transform;
			}
		}
		
		// With cSurfaceCount 5, indices 0 to 3 fill surface rows and return false, while index 4
		// builds the shared effects and returns true.
		if(particleType < CMR2Surfaces.cSurfaceCount-1)
		{
			//instantiate a new particle if this surface type is needed by the race
			if(CMR2Surfaces.m_requiredSurfaces[particleType])
			{
				Object mPrefab = Resources.Load( "Prefabs/Race/ParticleData/"+CMR2Surfaces.cSurfaceNames[particleType]+"_FRONT" );
				if( mPrefab )
				{
					// The front prefab fills wheel slots 0 and 1; if it is missing the slots stay
					// null and getEffect uses the default row.
					for(int i = 0; i < 2;++i)
					{
						GameObject ins = (GameObject) Object.Instantiate( mPrefab );
						if(ins)
						{
							particleEmitters[particleType, i] = ins.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
							particleEmitters[particleType, i].Stop();
							particleEmitters[particleType, i].transform.localScale = Vector3.one;
							particleEmitters[particleType, i].transform.parent = transform;
						}
					}
				}
				mPrefab = Resources.Load( "Prefabs/Race/ParticleData/"+CMR2Surfaces.cSurfaceNames[particleType]+"_REAR" );
				if(mPrefab)
				{
					// The rear prefab fills wheel slots 2 and 3.
					for(int i = 2; i < 4; ++i)
					{
						GameObject ins = ( GameObject )Object.Instantiate( mPrefab );
						if(ins)
						{	
							particleEmitters[particleType, i] = ins.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
							particleEmitters[particleType, i].Stop();
							particleEmitters[particleType, i].transform.localScale = Vector3.one;
							particleEmitters[particleType, i].transform.parent = transform;
						}
					}
				}
			}
		}
		else
		{
			scrapeEmitters = new ParticleSystem[2];
			Object mPrefab = Resources.Load( "Prefabs/Race/ParticleData/"+s_scrapeEffectName );

			for(int i = 0; i < 2; ++i)
			{
				GameObject fire = (GameObject) Object.Instantiate( mPrefab );
				scrapeEmitters[i] = fire.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
				scrapeEmitters[i].Stop();
				scrapeEmitters[i].transform.parent = transform;
			}
			mPrefab = Resources.Load( "Prefabs/Race/ParticleData/"+s_impactEffectName );
			GameObject imp= (GameObject) Object.Instantiate( mPrefab );
			impactEmitter = imp.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
			impactEmitter.Stop();
			impactEmitter.transform.parent = transform;
			
			// setup bush effect
			mPrefab = Resources.Load( "Prefabs/Race/ParticleData/Bush_Impact" );
			GameObject bush = (GameObject) Object.Instantiate( mPrefab );
			bushEmitter = bush.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
			bushEmitter.Stop();
			bushEmitter.transform.parent = transform;

			return true;
		}
		return false;
	}
	

	public ParticleSystem getDefaultEffect( int wheelIndex )
	{
		return particleEmitters[defaultSurfaceIndex, wheelIndex];
	}

	/// <summary>
	/// surface is ignored; side must be 0 or 1.
	/// </summary>
	public ParticleSystem getScrapeEffect( int surface, int side )
	{
		// only two sets of particle emitters
		return scrapeEmitters[side];
	}

	/// <summary>
	/// surfaceType is ignored and every caller gets the one shared impact emitter.
	/// </summary>
	public ParticleSystem getImpactEffect( int surfaceType )
	{
		return impactEmitter;
	}
	
	public ParticleSystem getEffect( Surfaces effectIndex, int wheelIndex )
	{
		// Unity's object truth test treats null or destroyed systems as false, so a surface the
		// race did not require falls through to the default row.
		if( particleEmitters[(int)effectIndex, wheelIndex] )
		{
			return particleEmitters[(int)effectIndex, wheelIndex];
		}
		// return default
		return particleEmitters[defaultSurfaceIndex, wheelIndex];
	}
	
	public void playBushEffect( Vector3 position )
	{
		// Reactivated first because LateUpdate deactivates the emitter once it finishes playing.
		bushEmitter.gameObject.SetActive(true);
		bushEmitter.transform.position = position;
		bushEmitter.Play();
	}
	
	private void DisableInactiveParticles( ParticleSystem ps )
	{
		// Skips null slots, objects already inactive and systems still playing.
		if( ps && ps.gameObject.activeInHierarchy && !ps.isPlaying )
		{
			ps.gameObject.SetActive( false );			
		}
	}
	
	private void LateUpdate()
	{
		// Covers every row, including the default one; empty slots are null and skipped by the
		// check.
		for(int i = 0; i < 4; ++i)
		{
			for(int j = 0; j < CMR2Surfaces.cSurfaceCount; ++j)
			{
				DisableInactiveParticles( particleEmitters[j,i] );
			}
		}
		// check our two scrape effects
		for(int i = 0; i < 2; ++i)
		{
			DisableInactiveParticles( scrapeEmitters[i] );
		}
		DisableInactiveParticles( impactEmitter );
		DisableInactiveParticles( bushEmitter );
	}
}
