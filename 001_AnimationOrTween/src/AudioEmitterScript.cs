/*
 * Keeps a sound playing at this object's position only while the first AudioListener found in the
 * scene is within MaxDistance. Each Update either creates a child GameObject and plays the named
 * audio item on it, restarts that sound if it has stopped and the race is not paused, or stops it
 * and hands the child to ObjectPoolController once the listener moves out of range. The four
 * emitter settings, plus chosen GameObject and Transform properties, are written to a text stream
 * as one "Name,value" line per property. The lines follow the fixed order of three static property
 * arrays, and Deserialise must read them back in that same order. Editor gizmos draw the two
 * distance spheres.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[ExecuteInEditMode]
public class AudioEmitterScript:
    MonoBehaviour
{
    /// <summary>
    /// Cached once found; Update searches the scene again on every frame while this is null.
    /// </summary>
    private AudioListener m_listener = null;
    /// <summary>
    /// Non-null from the moment a sound is started until it is stopped or torn down; Get() is
    /// checked for null before every use.
    /// </summary>
    private PoolableReference<AudioObject> m_instance  = null;
    /// <summary>
    /// Child object that hosts the playing sound at zero local offset, so the sound follows this
    /// object.
    /// </summary>
    private GameObject m_parentObject = null;

    private string m_categoryName = string.Empty;
    private string m_audioItemName = string.Empty;
    /// <summary>
    /// Besides the range checks, both distances are copied onto the AudioSource when a sound
    /// starts.
    /// </summary>
    private float m_minDistance = 1f;
    private float m_maxDistance = 10f;

    public string CategoryName
    {
        get { return m_categoryName; }
        set { m_categoryName = value; }
    }

    public string AudioItemName
    {
        get { return m_audioItemName; }
        set { m_audioItemName = value; }
    }

    public float MinDistance
    {
        get { return m_minDistance; }
        set { m_minDistance = value; }
    }

    public float MaxDistance
    {
        get { return m_maxDistance; }
        set { m_maxDistance = value; }
    }

    private void Start()
    {
    }

    /// <summary>
    /// Stops and forgets the sound but leaves m_parentObject in place; if the listener is still in
    /// range, the next Update creates a new child and starts again.
    /// </summary>
    public void Stop()
    {
        if( m_instance != null )
        {
            AudioObject audioObject = m_instance.Get();
            if( audioObject != null )
            {
                audioObject.Stop();
            }
            m_instance = null;
        }
    }

    /// <summary>
    /// With MaxDistance 10: a listener 12 away and no instance does nothing, at 8 a sound is
    /// created, while it stays at 8 a finished sound is replayed unless the race is paused, and at
    /// 10 or more it is stopped and destroyed. Creation uses &lt; and teardown uses &gt;=, so
    /// exactly 10 counts as out of range.
    /// </summary>
    private void Update()
    {
        // Find the audio listener
        if( m_listener == null )
        {
            // Only the first element is used, so with several listeners the one chosen depends on
            // the order this call returns.
            UnityEngine.Object[] audioListener = GameObject.FindObjectsOfType( typeof( AudioListener ) );
            if( audioListener.Length > 0 )
            {
                m_listener = audioListener[ 0 ] as AudioListener;
            }
        }

        // Calculate the distance from the audio listener
        if (m_listener != null &&  !String.IsNullOrEmpty(m_audioItemName) && gameObject != null && gameObject.transform != null)
        {
            if( m_instance != null )
            {
                // Destroy the sfx object instance if it has reached the end of the maximum distance
                if( Vector3.Distance( m_listener.transform.position, transform.position ) >= MaxDistance )
                {
                    AudioObject audioObject = m_instance.Get();
                    if( audioObject != null )
                    {
                        audioObject.Stop();
                    }

                    // Clearing both fields after destroying the child lets a later in-range Update
                    // build a fresh one.
                    ObjectPoolController.Destroy( m_parentObject );
                    m_parentObject = null;
                    m_instance = null;
                }

                // Play the audio object instance if it is not yet playing
                else if( !GameState_Race.IsGameStateRacePaused() )
                {
                    AudioObject audioObject = m_instance.Get();
                    if( audioObject != null && !audioObject.IsPlaying() )
                    {
                        audioObject.Play();
                    }
                }
            }

            // Check if we need to instantiate a sfx object
            else if( Vector3.Distance( m_listener.transform.position, transform.position ) < MaxDistance
                     && !String.IsNullOrEmpty( m_audioItemName )
                     && this.gameObject != null
                     && this.gameObject.transform != null )
            {
                m_parentObject = new GameObject();
                m_parentObject.transform.parent = this.gameObject.transform;
                m_parentObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
                m_instance = new PoolableReference<AudioObject>( AudioController.Play( m_audioItemName, m_parentObject.transform ) );
                // If Play returns no object, m_instance still wraps a null target, so later frames
                // skip playback until the listener leaves range and the teardown clears it.
                if( m_instance != null && m_instance.Get() != null )
                {
                    m_instance.Get().audio.minDistance = MinDistance;
                    m_instance.Get().audio.maxDistance = MaxDistance;
                }
            }
        }
    }

    /// <summary>
    /// Green is MinDistance and red is MaxDistance, both drawn semi-transparent.
    /// </summary>
    private void OnDrawGizmos ()
	{
        Gizmos.color = new Color (0, 1, 0.1f, 0.4f);
        Gizmos.DrawSphere (transform.position, MinDistance);

        Gizmos.color = new Color (1, 0, 0.1f, 0.4f);
        Gizmos.DrawSphere (transform.position, MaxDistance);
    }

    public static String GenerateFilePath( String trackName )
    {
        // For "Forest" this gives "Audio/Emitters/ForestAudioEmitters".
        return "Audio/Emitters/" + trackName + "AudioEmitters";
    }

    /// <summary>
    /// Reflection lookups are resolved once; the array order is the line order in the file.
    /// </summary>
    private static PropertyInfo[] s_serializableGameObjectFields = new PropertyInfo [] {
        typeof( GameObject ).GetProperty( "layer" ),
        typeof( GameObject ).GetProperty( "name" ),
        typeof( GameObject ).GetProperty( "tag" ),
        typeof( GameObject ).GetProperty( "isStatic" ),
        typeof( GameObject ).GetProperty( "active" ),
        typeof( GameObject ).GetProperty( "hideFlags" ),
    };

    private static PropertyInfo[] s_serializableTransformFields = new PropertyInfo [] {
        typeof( Transform ).GetProperty( "localPosition" ),
    };

    /// <summary>
    /// "enabled" is the inherited Behaviour flag, so the emitter's on/off state is stored too.
    /// </summary>
    private static PropertyInfo[] s_serializableFields = new PropertyInfo [] {
        typeof( AudioEmitterScript ).GetProperty( "CategoryName" ),
        typeof( AudioEmitterScript ).GetProperty( "AudioItemName" ),
        typeof( AudioEmitterScript ).GetProperty( "MinDistance" ),
        typeof( AudioEmitterScript ).GetProperty( "MaxDistance" ),
        typeof( AudioEmitterScript ).GetProperty( "enabled" ),
    };

    /// <summary>
    /// Writes 6 + 1 + 5 = 12 lines: GameObject properties first, then Transform, then this
    /// component.
    /// </summary>
    public void Serialise( StreamWriter file )
    {
        Serialise( file, this.gameObject, s_serializableGameObjectFields );
        Serialise( file, this.gameObject.transform, s_serializableTransformFields );
        Serialise( file, this, s_serializableFields );
    }

    private void Serialise( StreamWriter file, System.Object obj, PropertyInfo [] properties )
    {
        for( int index = 0; index < properties.Length; ++index )
        {
            PropertyInfo property = properties[ index ];
            // The value is written with its ToString form; a Vector3 appears as "(x, y, z)", which
            // splits into four comma-separated pieces when read.
            file.WriteLine( property.Name + "," + property.GetValue( obj, null ) );
        }
    }

    /// <summary>
    /// Reads the three groups in the same order Serialise wrote them, sharing one stream position.
    /// </summary>
    public void Deserialise( StreamReader file )
    {
        Deserialise( file, this.gameObject, s_serializableGameObjectFields );
        Deserialise( file, this.gameObject.transform, s_serializableTransformFields );
        Deserialise( file, this, s_serializableFields );
    }

    /// <summary>
    /// Each property by index consumes one line. An empty line leaves that property unchanged, and
    /// a name mismatch stops this group, though the caller still goes on to the next group from the
    /// current stream position.
    /// </summary>
    private void Deserialise( StreamReader file, System.Object obj, PropertyInfo [] properties )
    {
        for( int index = 0; index < properties.Length; ++index )
        {
            String data = file.ReadLine();
            if( String.IsNullOrEmpty( data ) )
            {
                continue;
            }

            // For example "localPosition,(1.0, 2.0, 3.0)" splits into "localPosition", "(1.0", "
            // 2.0" and " 3.0)".
            String [] values = data.Split( new char [] { ',' } );
            // A line with no comma leaves the property untouched.
            if( values.Length >= 2 )
            {
                PropertyInfo property = properties[ index ];
                // The name check keeps a value from landing on the wrong property when lines are
                // out of step.
                if( !values[ 0 ].Equals( property.Name ) )
                {
                    return;
                }

                System.Object value = null;

                try
                {
                    // Bool property
                    if( property.PropertyType == typeof( bool ) )
                    {
                        value = Boolean.Parse( values[ 1 ] );
                    }

                    // Int property
                    else if( property.PropertyType == typeof( Int32 ) )
                    {
                        value = Int32.Parse( values[ 1 ] );
                    }

                    // Float property
                    else if( property.PropertyType == typeof( float ) )
                    {
                        value = float.Parse( values[ 1 ] );
                    }

                    // Enum property
                    else if( property.PropertyType.IsEnum )
                    {
                        value = Enum.Parse( property.PropertyType, values[ 1 ] );
                    }

                    // Vector3 property
                    else if( property.PropertyType == typeof( Vector3 ) )
                    {
                        if( values.Length != 4 )
                        {
                            DebugLite.LogError( "Unexpected number of values for a Vector3 in AudioEmitters file '" + ( file.BaseStream as FileStream ).Name + "' - failed to load." );
                            // This break leaves the for loop, so SetValue is skipped and the rest
                            // of this group is not read.
                            break;
                        }

                        // Substring(1) drops the leading "(" and TrimEnd removes the ")" from the
                        // last piece.
                        float x = float.Parse( values[ 1 ].Substring( 1 ) );
                        float y = float.Parse( values[ 2 ] );
                        float z = float.Parse( values[ 3 ].TrimEnd( new char [] { ')' } ) );
                        value = new Vector3( x, y, z );
                    }

                    // Vector4 property
                    else if( property.PropertyType == typeof( Vector4 ) )
                    {
                        if( values.Length != 5 )
                        {
                            DebugLite.LogError( "Unexpected number of values for a Vector4 in AudioEmitters file '" + ( file.BaseStream as FileStream ).Name + "'. Failed to load." );
                            break;
                        }

                        // Unlike the Vector3 case, TrimStart removes only a leading "(" rather
                        // than any first character.
                        float x = float.Parse( values[ 1 ].TrimStart( new char [] { '(' } ) );
                        float y = float.Parse( values[ 2 ] );
                        float z = float.Parse( values[ 3 ] );
                        float w = float.Parse( values[ 4 ].TrimEnd( new char [] { ')' } ) );
                        value = new Vector4( x, y, z, w );
                    }

                    // String
                    else if( property.PropertyType == typeof( String ) )
                    {
                        // Only the text up to the next comma is taken.
                        value = values[ 1 ];
                    }

                    else
                    {
                        DebugLite.LogError("Unexpected property type encountered while loading AudioEmitters file '" + ( file.BaseStream as FileStream).Name + "'. Failed to load.");
                        break;
                    }
                }
                catch( Exception ex )
                {
                    // Logs the failure and carries on to the SetValue below with the value still
                    // null.
                    DebugLite.LogWarning( "Error '" + ex.Message + "' encountered while loading AudioEmitters '" + ( file.BaseStream as FileStream ).Name + "'. Attempting to continue loading..." );
                }

                property.SetValue( obj, value, null );
            } // Values length check
        }
    }
}
