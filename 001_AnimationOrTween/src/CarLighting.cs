/*
 * Tints a car's materials and its wheel and engine particles with the colour painted into the
 * track mesh under the car. InitLight sorts the model's materials into these groups: a general
 * list, a body list that also takes a dirt value, and the left, right and reverse light materials.
 * SetTrackMesh caches the track mesh's triangle, vertex and colour arrays. Each LateUpdate casts a
 * ray down, looks up the hit triangle in those arrays, interpolates its three vertex colours and
 * pushes the result, with the light direction and colours, to every group. InitLight must run
 * before Start, because Start reads the car that InitLight stores.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarLighting : MonoBehaviour
{
	private const float RAY_LENGTH = 100.0f;
	private const float MAX_DIRT = 1.0f;
	
	private CMR2Car m_Car;
	
	private Matrix4x4 m_matrixlocal;
	private Matrix4x4 m_matrixworld;
	private Vector3 m_carRotationVector;
	/// <summary>
	/// Start replaces this with the mask of the layer named "Track", so the downward ray only hits
	/// colliders on that layer.
	/// </summary>
	private int m_GroundLayerMask = 1<<9;
	private MeshFilter m_mesh;
	
	private Material m_CarLightsR;
	private Material m_CarLightsL;
	private Material m_CarReverseLights;
	private List<Material> m_carMat = new List<Material>();
	private List<Material> m_carBody = new List<Material>();
	
	private int[] m_Triangles;
	private Vector3[] m_Vertices;
	private Color[] m_Colors;
	
	private ParticleSystem m_EngineSmoke;
	private Color m_LightColor;
	private Color m_Ambient;
	private Vector3 m_LightDirection;
	private MeshRenderer m_CarLightsL_Object;
	private MeshRenderer m_CarLightsR_Object;
	
	private Color m_interpolated_color = new Color();
	private MeshFilter m_trackMesh;
	private ParticleSystem m_particleSystem;
	/// <summary>
	/// GetParticles fills at most this buffer's length, so only the first 100 live particles of an
	/// emitter get their velocity adjusted.
	/// </summary>
	private ParticleSystem.Particle[] m_particleBuffer = new ParticleSystem.Particle[100];
	
	/// <summary>
	/// Static, so every car writes the same value and the last car updated sets what other readers
	/// see.
	/// </summary>
	public static float m_DirtAmount = 0.0f;
	
	public void Start()
	{
		m_GroundLayerMask = 1<<LayerMask.NameToLayer("Track");
		
		// Reads m_Car, which only InitLight assigns; the smoke system fetched here is tinted after
		// each ground-colour update.
		Damage damage = (Damage)m_Car.m_damage.GetComponent(typeof(Damage));
		m_EngineSmoke = damage.m_VisualDamage.m_engineSmokeParticle;
	
	}
	public void InitLight( GameObject model, GameObject car, Vector3 DirectLight, Color DirectColor, Color Ambient )
	{
		// Colours are expected on a 0–255 scale and stored as 0–1; for example (128, 128, 128)
		// becomes about (0.5, 0.5, 0.5).
		m_Ambient = Ambient/255.0f;
		m_LightColor = DirectColor/255.0f;
		m_LightDirection = DirectLight;
		m_Car = car.GetComponent( typeof( CMR2Car ) ) as CMR2Car;
		
		for( int i = 0; i < model.transform.GetChildCount(); i ++ )
		{
			GameObject child = model.transform.GetChild(i).gameObject;
			// Children with "BonCam" in their name are searched deeply, inactive renderers
			// included; other children only have their own renderer checked.
			if( child.name.Contains( "BonCam" ) == true )
			{
				Component[] children = child.GetComponentsInChildren( typeof( MeshRenderer ), true );
				for(int j = 0; j < children.Length; j++ )
				{
					MeshRenderer mesh = (MeshRenderer)children[j];
					for( int k = 0; k < mesh.materials.Length; k++ )
					{
						// The tests run in order and the first match wins, so a material named
						// with both "Body" and "window" goes to the general list and never gets
						// dirt.
						if( mesh.materials[k].name.IndexOf( "BoDf", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
							mesh.materials[k].name.IndexOf( "window", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
							mesh.materials[k].name.IndexOf( "UnlitSim", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
							mesh.materials[k].name.IndexOf( "IntSim", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
							mesh.materials[k].name.IndexOf( "interior", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
							mesh.materials[k].name.IndexOf( "engine", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
							mesh.materials[k].name.IndexOf( "window", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
							mesh.materials[k].name.IndexOf( "GLOD", System.StringComparison.OrdinalIgnoreCase ) != -1 )
						{
							m_carMat.Add( mesh.materials[k] );
						}
						else if( mesh.materials[k].name.IndexOf( "Body", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
								 mesh.materials[k].name.IndexOf( "car_shader", System.StringComparison.OrdinalIgnoreCase ) != -1 )
						{
							m_carBody.Add( mesh.materials[k] );
							m_carBody[m_carBody.Count-1].SetFloat( "_DirtVal", 0.0f );
						}
						else if( mesh.materials[k].name.IndexOf( "lights", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
								 mesh.materials[k].name.IndexOf( "LigBr", System.StringComparison.OrdinalIgnoreCase ) != -1 )
						{
							// The light object's name, not the material's, decides the role; "-R"
							// is tested before "-L", so a name holding both becomes the right
							// light.
							if( mesh.gameObject.name.IndexOf( "LigEffect2", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
								mesh.gameObject.name.IndexOf( "LigEff2", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
								mesh.gameObject.name.IndexOf( "LightEff2", System.StringComparison.OrdinalIgnoreCase ) != -1 )
							{
								m_CarReverseLights 		= mesh.materials[k];
							}
							else if( mesh.gameObject.name.IndexOf( "-R", System.StringComparison.OrdinalIgnoreCase ) != -1 )
							{
								m_CarLightsR_Object = mesh.gameObject.GetComponent( typeof( MeshRenderer ) ) as MeshRenderer;
								// Brake light renderers start hidden; GetGroundDarkness shows them
								// while braking.
								m_CarLightsR_Object.enabled = false;
								m_CarLightsR 			= mesh.materials[k];
							}
							else if( mesh.gameObject.name.IndexOf( "-L", System.StringComparison.OrdinalIgnoreCase ) != -1 )
							{
								m_CarLightsL_Object = mesh.gameObject.GetComponent( typeof( MeshRenderer ) ) as MeshRenderer;
								m_CarLightsL_Object.enabled = false;
								m_CarLightsL 			= mesh.materials[k];
							}
						}
					}
				}
			}
			else
			{
				// Outside "BonCam" children, matching materials all go to the general list, so
				// they receive no dirt value.
				MeshRenderer mesh = child.GetComponent( typeof( MeshRenderer ) ) as MeshRenderer;
				if( mesh != null )
				{
					for( int k = 0; k < mesh.materials.Length; k++ )
					{
						if(mesh.materials[k].name.IndexOf( "Body", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
						   mesh.materials[k].name.IndexOf( "window", System.StringComparison.OrdinalIgnoreCase ) != -1 ||
						   mesh.materials[k].name.IndexOf( "GLOD", System.StringComparison.OrdinalIgnoreCase ) != -1 )
						{
							m_carMat.Add( mesh.materials[k] );
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Writes the same clamps to every collected material; the reverse light material may be
	/// missing, but both side light materials must have been found by InitLight.
	/// </summary>
	public void SetTrackClamps( float upperClamp, float lowerClamp )
	{
		for( int i = 0; i < m_carMat.Count; i++ )
		{
			m_carMat[i].SetFloat( "_TrackUpperClamp", upperClamp );
			m_carMat[i].SetFloat( "_TrackLowerClamp", lowerClamp );
		}
		
		for( int i = 0; i < m_carBody.Count; i++ )
		{
			m_carBody[i].SetFloat( "_TrackUpperClamp", upperClamp );
			m_carBody[i].SetFloat( "_TrackLowerClamp", lowerClamp );
		}
		
		if( m_CarReverseLights != null )
		{
			m_CarReverseLights.SetFloat( "_TrackUpperClamp", upperClamp );
			m_CarReverseLights.SetFloat( "_TrackLowerClamp", lowerClamp );
		}
		m_CarLightsR.SetFloat( "_TrackUpperClamp", upperClamp );
		m_CarLightsR.SetFloat( "_TrackLowerClamp", lowerClamp );
		m_CarLightsL.SetFloat( "_TrackUpperClamp", upperClamp );
		m_CarLightsL.SetFloat( "_TrackLowerClamp", lowerClamp );
	}
	
	/// <summary>
	/// Every material of the part is added with no name filter, so it gets ground colour and light
	/// settings but no dirt.
	/// </summary>
	public void AddLightParts( GameObject part )
	{
		MeshRenderer meshRenderer = part.GetComponent( typeof( MeshRenderer ) ) as MeshRenderer;
		if( meshRenderer != null ) 
		{
			for( int j = 0; j < meshRenderer.materials.Length; j++ )
			{
				m_carMat.Add( meshRenderer.materials[j] );
			}
		}
	}
	
	/// <summary>
	/// Takes the first MeshFilter, inactive ones included, whose name contains "track"
	/// (case-sensitive), and copies its arrays once; the mesh needs vertex colours because lookups
	/// index m_Colors by vertex.
	/// </summary>
	public void SetTrackMesh( GameObject collisionTrack )
	{
		MeshFilter[] meshes = collisionTrack.GetComponentsInChildren<MeshFilter>( true );
		for( int i = 0; i < meshes.Length; i++ )
		{
			if( meshes[i].name.Contains( "track" ) == true )
			{
				m_trackMesh = meshes[i];
				break;
			}
		}
		m_Triangles = m_trackMesh.sharedMesh.triangles;
		m_Vertices = m_trackMesh.sharedMesh.vertices;
		m_Colors = m_trackMesh.sharedMesh.colors;
	}
	
	/// <summary>
	/// Returns the ground point found by a 100-unit downward ray, or the given position when
	/// nothing on the track layer is hit; materials and particles change only on a hit with a
	/// cached track mesh.
	/// </summary>
	public Vector3 GetGroundDarkness( Vector3 from )
	{
			Debug.DrawRay(from, Vector3.down, Color.red);
			RaycastHit hitInfo;
			if(Physics.Raycast(from, Vector3.down, out hitInfo, RAY_LENGTH, m_GroundLayerMask))
			{
				if(m_trackMesh != null)
				{	
					// Each triangle is three consecutive indices; this relies on the collider that
					// was hit using the same mesh as the cached arrays.
					int v0 = m_Triangles[hitInfo.triangleIndex * 3];
					int v1 = m_Triangles[hitInfo.triangleIndex * 3 + 1];
					int v2 = m_Triangles[hitInfo.triangleIndex * 3 + 2];
					Vector3 point_1 = m_Vertices[v0];
					Vector3 point_2 = m_Vertices[v1];
					Vector3 point_3 = m_Vertices[v2];
					Color col_1 = m_Colors[v0];
					Color col_2 = m_Colors[v1];
					Color col_3 = m_Colors[v2];
					
					// Transform points from local to world space
					Transform t = hitInfo.collider.transform;
					point_1 = t.TransformPoint(point_1);
					point_2 = t.TransformPoint(point_2);
					point_3 = t.TransformPoint(point_3);
					
					m_interpolated_color = InterpolateColor( hitInfo.point, point_1, point_2, point_3, col_1, col_2, col_3 );
					
					
					for( int j = 0; j < m_carMat.Count; j++ )
					{
						m_carMat[j].SetVector( "_GroundColor", m_interpolated_color );
						m_carMat[j].SetVector( "_WorldSpaceLightDir", m_LightDirection );
						m_carMat[j].SetColor( "_LightColor", m_LightColor );
						m_carMat[j].SetColor( "_AmbientColor", m_Ambient );
					}
					
					m_DirtAmount = m_Car.m_damage.getDustBuildUpAmount();
	
					for( int j = 0; j < m_carBody.Count; j++ )
					{
						m_carBody[j].SetVector( "_GroundColor", m_interpolated_color );
						m_carBody[j].SetFloat( "_DirtVal", m_DirtAmount );
						m_carBody[j].SetVector( "_WorldSpaceLightDir", m_LightDirection );
						m_carBody[j].SetColor( "_LightColor", m_LightColor );
						m_carBody[j].SetColor( "_AmbientColor", m_Ambient );
					}				
					
					// While braking both light renderers show and each unbroken light turns white;
					// a broken light keeps its last colour.
					if( m_Car.car.braking > 0.0f)
					{
						m_CarLightsR_Object.enabled = true;
						m_CarLightsL_Object.enabled = true;
						if( VisualDamage.m_bRlightBroken == false )
							m_CarLightsR.SetVector( "_GroundColor", Color.white );
						if( VisualDamage.m_bLlightBroken == false )
							m_CarLightsL.SetVector( "_GroundColor", Color.white );
					}
					else
					{
						// When not braking each light renderer stays visible only while its broken
						// flag is set, and both take the ground colour.
						m_CarLightsR_Object.enabled = VisualDamage.m_bRlightBroken;
						m_CarLightsL_Object.enabled = VisualDamage.m_bLlightBroken;
						m_CarLightsR.SetVector( "_GroundColor", m_interpolated_color );
						m_CarLightsL.SetVector( "_GroundColor", m_interpolated_color );
					}
					
					if( m_CarReverseLights != null )
					{
						if( m_Car.car.gear == m_Car.car.reverseGear )
						{
							m_CarReverseLights.SetVector( "_GroundColor", Color.white );
						}
						else
						{
							// Halving includes alpha: a ground colour of (0.6, 0.4, 0.2, 1) gives
							// (0.3, 0.2, 0.1, 0.5).
							m_CarReverseLights.SetVector( "_GroundColor", m_interpolated_color/2.0f );
						}
					}
					
					Color tintcol;
					// Particles get 70% of the ground colour, so a 0.5 grey ground gives 0.35;
					// each emitter keeps its own tint alpha.
					Color partColor = m_interpolated_color * 0.7f;
					partColor.a = 1.0f;
					// The car's velocity scaled by the blend, flattened to the horizontal, is
					// added to fresh particles, whose own horizontal velocity is scaled by 1 minus
					// the blend.
					Vector3 localSpaceVelocity = m_Car.rigidbody.velocity * m_Car.VfxCurrentParentLocalSpaceVelocityBlend;
					localSpaceVelocity.y = 0.0f;
					
					float worldSpaceVelocityBlend = 1.0f - m_Car.VfxCurrentParentLocalSpaceVelocityBlend;
					Color color;
					Vector3 velocity = Vector3.zero;
					for( int i = 0; i < m_Car.car.numberOfWheels; i++ )
					{
						for( int l = 0; l < 4; l++ )
						{
							// For slots after the first, the child blend replaces the parent blend
							// when they differ; once switched it stays for the rest of the loop,
							// including slot 0 of later wheels.
							if( ( l != 0 ) && ( m_Car.VfxCurrentParentLocalSpaceVelocityBlend != m_Car.VfxCurrentChildLocalSpaceVelocityBlend ) )
							{
								localSpaceVelocity = m_Car.rigidbody.velocity * m_Car.VfxCurrentChildLocalSpaceVelocityBlend;
								localSpaceVelocity.y = 0.0f;
								
								worldSpaceVelocityBlend = 1.0f - m_Car.VfxCurrentChildLocalSpaceVelocityBlend;
							}
							
							m_particleSystem = m_Car.car.particleEmitters[ i, l ];
							if( m_particleSystem != null )
							{
								tintcol = (Color)m_particleSystem.renderer.material.GetVector( "_TintColor" );
								color.r = partColor.r;
								color.g = partColor.g;
								color.b = partColor.b;
								color.a = tintcol.a;
								
								m_particleSystem.renderer.material.SetVector( "_TintColor", color );
								
								// With a blend of zero the particles are left untouched.
								if( worldSpaceVelocityBlend != 1.0f )
								{
									int numParticlesAlive = m_particleSystem.GetParticles( m_particleBuffer );
									for ( int n = 0; n < numParticlesAlive; n++ )
									{
										// Only mess with particles that have just been spawned.
										if( m_particleBuffer[n].startLifetime < ( m_particleBuffer[n].lifetime + 0.04f ) )
										{
											// Lifetime counts down from startLifetime, so only
											// particles younger than 0.04 s pass. With blend 0.25,
											// particle x velocity 4 and car x velocity 8: 0.75 × 4
											// + 0.25 × 8 = 5; vertical velocity is kept.
											velocity.x = worldSpaceVelocityBlend * m_particleBuffer[n].velocity.x;
											velocity.y = m_particleBuffer[n].velocity.y;
											velocity.z = worldSpaceVelocityBlend * m_particleBuffer[n].velocity.z;
											
											velocity += localSpaceVelocity;
											m_particleBuffer[n].velocity = velocity;
										}
									}
									
									m_particleSystem.SetParticles( m_particleBuffer, numParticlesAlive ); 
								}
								
							}
						}
					}
					
					tintcol = (Color)m_EngineSmoke.renderer.material.GetVector( "_TintColor" );
					Color color2 = partColor;
					color2.a = tintcol.a;
					
					m_EngineSmoke.renderer.material.SetVector( "_TintColor", color2 );
				}
				return hitInfo.point;
			}
			return from;	
	}
	
	/// <summary>
	/// Weights the three colours by p0's barycentric coordinates in the XZ plane, ignoring height.
	/// With p1 (0,0,0), p2 (1,0,0), p3 (0,0,1) and p0 (0.25,0,0.25), denom is 1 and the weights are
	/// 0.5, 0.25 and 0.25; points outside the triangle get negative weights.
	/// </summary>
	public Color InterpolateColor( Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Color col1, Color col2, Color col3 )
	{
	    float lambda1;
	    float lambda2;
	    float lambda3;
	
	    // Twice the signed XZ area of the triangle; zero when the corners are collinear seen from
	    // above.
	    float denom = (p2.x - p1.x) * (p3.z - p1.z) - 
	        (p3.x - p1.x) * (p2.z - p1.z);
	
	    // if the denominator is zero, then return p1's color
	    if (denom == 0)
	    {
	        return col1;
	    }
	
	    float divDenom = 1.0f / denom;
	
	    float m1a = (p2.x - p0.x);
	    float m1b = (p3.z - p0.z);
	    float m2a = (p3.x - p0.x);
	    float m2b = (p2.z - p0.z);
	
	    float m3a = (p1.x - p0.x);
	    float m3b = (p1.z - p0.z);
	
	    lambda1 = (m1a * m1b - m2a * m2b) * divDenom;    
	    lambda2 = (m2a * m3b - m3a * m1b) * divDenom;
	    lambda3 = (m3a * m2b - m1a * m3b) * divDenom;
	
	    Color nulpkt =  col1 * lambda1 + col2 * lambda2 + col3 * lambda3;   
	
	    return nulpkt;
	}
	
	
	
	/// <summary>
	/// When the race manager disables particles, no ground colour, lights or dirt are updated
	/// either.
	/// </summary>
	private void LateUpdate()
	{
		if(RaceManager.m_DisableParticles == false)
		{
			GetGroundDarkness( transform.position );
		}
	}	
}
