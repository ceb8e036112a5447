using System;
using UnityEngine;

public class Game : MonoBehaviour
{

	void Start ()
	{
        //don't limit our frame rate to perfectly match the screen's framerate, since it will never reach this cap in vsync mode
        Application.targetFrameRate = 120;
        //we wish to get specific feedback stating whether 60 fps is possible or not
        Application.targetFrameRate = 60;
		
		InputSystem.Initialise();
		GameManager.Initialise();
		
        Time.timeScale = 1;
        // A 1/60 s (about 0.0167 s) fixed step gives one physics step per frame at the 60 fps
        // target.
        Time.fixedDeltaTime = (1.0F / 60.0F);

		

		// Must run before any StringTable lookup, so it comes before FeSystem and the first game
		// state.
		SetSystemLanguage();
		
		UnityEngine.Object inst = Resources.Load("Prefabs/Audio/AudioController");
		UnityEngine.Object.Instantiate(inst);

		inst = Resources.Load("Prefabs/Publishing/PlayhavenManager");
		UnityEngine.Object.Instantiate(inst);

		FeSystem.Initialise(false, false); //not editing on start
		AnalyticsReporter.AnalyseHostSetup();
		Utilities.DeviceBehaviourRecommendation rec = Utilities.GetDeviceBehaviourRecommendation();

		// Depends on enum order: recommendations at or above DisableFeatures go to the legal
		// screen, and lower ones to the can't-play screen.
		if ( rec >= Utilities.DeviceBehaviourRecommendation.DisableFeatures )
			GameStateSystem.SwitchState( new GameState_LegalScreen() );
		else
			GameStateSystem.SwitchState( new GameState_YouCantPlayScreen(true) );		
	}
	
	void OnDestroy()
	{
		// The current state is left before the top bar and FeSystem are torn down.
		GameStateSystem.SwitchState( null );
		
		FeHelpers.DestroyTopBar(); //discard from top
		FeSystem.Terminate();
	}

	void Update ()
	{
		// Get delta time.
        float deltaTime = Time.deltaTime;
		
        GameStateSystem.Update(deltaTime);
		FeSystem.Update(deltaTime);
	}	
	
	/// <summary>
	/// flag is true when going to the background. Analytics is stopped and unused assets and memory
	/// are released before the race is told it was paused.
	/// </summary>
	void OnApplicationPause(bool flag)
	{
		if(flag == true)
		{
			AnalyticsReporter.CountSuspension( flag );
			if( AnalyticsManager.Instance != null )
			{
				AnalyticsManager.Instance.OnApplicationPauseFirst( flag );
				AnalyticsManager.Instance.EnableAnalytics( false ); //disable analytics
			}
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();

			GameState_Race.ApplicationPaused();
		}
		else
		{
			// Resume reverses the pause order: analytics is re-enabled before its pause callback.
			if( AnalyticsManager.Instance != null )
				AnalyticsManager.Instance.EnableAnalytics( true ); //enable analytics
			if( AnalyticsManager.Instance != null )
				AnalyticsManager.Instance.OnApplicationPauseFirst( flag );

			// If AnalyticsReporter.MusicPlaying() is true, the front-end tune is stopped;
			// otherwise FeSystem may restart the game music.
			if( AnalyticsReporter.MusicPlaying() == true )
			{
				if( AudioController.IsPlaying("FrontEndTune") == true )
				{
					AudioController.Stop("FrontEndTune");
					DebugLite.Log("Stopped game music in favour of background");
				}
			}
			else
			{
				FeSystem.ConsiderRestartingMusic();
			}

			CMRPlayhavenInterface.LaunchPlacement(CMRPlayhavenInterface.CMRPlacement.SessionStart);
		}
	}
	
	void SetSystemLanguage()
	{
		// You need this to point at a valid language before trying to fetch
		// a string from the table.
		// First value is default.
		StringTable.LANGUAGE target_language = StringTable.LANGUAGE.LANGUAGE_DEFAULT;
		switch(Application.systemLanguage)
		{
		case SystemLanguage.English:	target_language = StringTable.LANGUAGE.ENGLISH; break;
		case SystemLanguage.French:		target_language = StringTable.LANGUAGE.FRENCH;	break;
		case SystemLanguage.German:		target_language = StringTable.LANGUAGE.GERMAN;	break;
		case SystemLanguage.Italian:	target_language = StringTable.LANGUAGE.ITALIAN; break;
		case SystemLanguage.Spanish:	target_language = StringTable.LANGUAGE.SPANISH; break;
		case SystemLanguage.Portuguese:	target_language = StringTable.LANGUAGE.PORTUGUESE; break;
		}
		// Languages not listed keep the StringTable's current language.
		if(target_language != StringTable.LANGUAGE.LANGUAGE_DEFAULT)
		{
			
			StringTable.ChangeLanguage(target_language );
		}
	}
}
