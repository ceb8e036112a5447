using UnityEngine;

/// <summary>
/// The HUD Sound Manager MonoBehaviour is a class that is attached as a component to a 
/// GameObject with the HUD sounds container, and has methods allowing the in-game menus
/// and cutscenes to manipulate the HUD sounds in a simple and abstract way.
/// </summary>
public class HUDSoundManager : MonoBehaviour
{
    // The following float values store the relative volume of the 
    // sound categoies when the game is unmuted.  
    // To reduce the volume of a sound category, call
    // SetCategoryVolume( "Category Name", float ).
    // To restore to normal, call 
    // SetCategoryVolume( "Category Name", m_someFloat )
    float m_surfaceVolume;
    float m_mechanicalVolume;
    float m_kickupVolume;
    float m_collisionVolume;
    float m_crowdVolume;

    /// <summary>
    /// Guards mute and resume so each runs once per cycle. A second mute would save the
    /// already-lowered volumes over the real ones.
    /// </summary>
    bool m_paused; // records the mute state

    EngineSoundPlayer m_enginePlayer;
    /// <summary>
    /// engine volume is run at maximum possible in some menus
    /// </summary>
    float m_engineGain = 0.5f; // arbitrary but safe default

    /// <summary>
    /// Allow the GameMenuController to associate the Engine Sound Container.
    /// </summary>
    /// <param name="container">reference to EngineSoundContainer in game world</param>
    public void SetEngine( EngineSoundContainer container )
    {
        // Mute and resume skip the engine when this is null, so they still handle the sound
        // categories.
        m_enginePlayer = container.GetEnginePlayer();
        if ( m_enginePlayer == null )
        {
            DebugLite.LogError( "No EngineSoundPlayer, unable to mute later." );
        }
    }

    /// <summary>
    /// On game start retrieve the maximum engine power for mute/unmute later.
    /// Unfortunate, but Start is not run until after cutscene Awake and 
    /// coroutine MuteCrowdSound.
    /// </summary>
    void Start()
    {
        if ( m_enginePlayer )
        {
            // The gain is read only if SetEngine ran earlier; otherwise the 0.5 default stays in
            // m_engineGain.
            m_engineGain = m_enginePlayer.engineGainMax;
        }
        else
        {
            DebugLite.LogError( "No EngineSoundPlayer, unable to adjust gain later." );
        }
    }

    /// <summary>
    /// Anything that updates every frame can go here.
    /// </summary>
    void Update()
    {

    } // Update

    /* Functions belonging to the HUDSoundManage class. */

    /// <summary>
    /// mute the game sounds (menus etc control speech separately)
    /// </summary>
    public void MuteGameSounds()
    {
        // Returning here keeps the saved volumes from being replaced by the muted values (0 or
        // 0.01) on a repeat call.
        if ( m_paused )
        {
            DebugLite.LogWarning( "Ignoring attempt to mute game audio while already muted." );
            return;
        }

        // stop any current speech, don't wait, don't unpause either!
        AudioController.PauseCategory( "Speech", 0.0f ); 

        // We do not want any mechanical or surface sounds.

        // Silence all mechanical sounds
        m_mechanicalVolume = AudioController
            .GetCategoryVolume( "Mechanical" );
        AudioController.SetCategoryVolume( "Mechanical", 0.0f );

        // Silence all surface sounds
        m_surfaceVolume = AudioController.GetCategoryVolume( "Surfaces" );
        AudioController.SetCategoryVolume( "Surfaces", 0.0f );

        // Silence all kickup sounds
        m_kickupVolume = AudioController.GetCategoryVolume( "Kickup" );
        AudioController.SetCategoryVolume( "Kickup", 0.0f );

        // Silence all collision sounds
        m_collisionVolume = AudioController.GetCategoryVolume( "Collisions" );
        AudioController.SetCategoryVolume( "Collisions", 0.0f );

        // We'll keep the CROWD audio, but turn the volume down to 1%
        AudioController.PauseCategory( "Crowd", 0.0f );
        m_crowdVolume = AudioController.GetCategoryVolume( "Crowd" );
        AudioController.SetCategoryVolume( "Crowd", 0.01f );

        // mute engine too
        if ( m_enginePlayer != null )
        {
            // The current max gain must be saved before it is zeroed, or resume has nothing to put
            // back.
            m_engineGain = m_enginePlayer.engineGainMax;
            m_enginePlayer.engineGainMax = 0.0f;
        }

        // all muted
        m_paused = true;
    } // MuteGameSounds

    /// <summary>
    /// unmute the game sounds (undo whatever mute did)
    /// </summary>
    public void ResumeGameSounds()
    {
        if ( !m_paused )
        {
            DebugLite
            .LogWarning( "Ignoring attempt to resume game audio while not muted." );
            return;
        }

        // Allow speech to resume
        AudioController.UnpauseCategory( "Speech", 0.0f );

        // Restore mechanical volume
        AudioController.SetCategoryVolume( "Mechanical", m_mechanicalVolume );

        // Restore surface volume
        AudioController.SetCategoryVolume( "Surfaces", m_surfaceVolume );

        // Restore kickup volume
        AudioController.SetCategoryVolume( "Kickup", m_kickupVolume );

        // Restore collision volume
        AudioController.SetCategoryVolume( "Collisions", m_collisionVolume );

        // We'll keep the CROWD audio, but turn the volume back up
        AudioController.SetCategoryVolume( "Crowd", m_crowdVolume );
        AudioController.UnpauseCategory( "Crowd", 0.0f );

        // safety
        if ( m_engineGain < 0.01f )
        {
            // A saved gain under 0.01 would leave the engine silent after resume, for example when
            // mute ran while engineGainMax was already 0. The 0.5 fallback matches the field
            // default.
            DebugLite.LogWarning( "Engine gain too low to resume!" );
            m_engineGain = 0.5f;
        }

        // out of mute
        if ( m_enginePlayer != null )
        {
            m_enginePlayer.engineGainMax = m_engineGain;
        }

        // Cleared last so that a later mute is accepted again.
        m_paused = false;
    } // ResumeGameSounds
} // HUDSoundManager
