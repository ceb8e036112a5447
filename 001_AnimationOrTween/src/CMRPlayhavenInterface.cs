/*
 * Maps named menu placements to PlayHaven content requests through one static instance that is set
 * in Start. Callers use the static LaunchPlacement, which looks up the request configured in the
 * inspector for that placement and fires it.
 */
using System;
using UnityEngine;
using PlayHaven;

[RequireComponent(typeof(PlayHavenManager))]
public class CMRPlayhavenInterface : MonoBehaviour
{
    public enum CMRPlacement
    {
        AppLaunch,
        FrontendMenu,
        OptionsMenu,
        PostRaceResults,
        SessionStart,
        SinglePlayerMenu
    }

    [Serializable]
    public class CMRPlayHavenRequest
    {
        public CMRPlacement PlacementToUse;
        public PlayHaven.PlayHavenContentRequester ContentRequester;
    }    
        
    [SerializeField] 
    private CMRPlayHavenRequest[] m_requests;

    /// <summary>
    /// Set by the first instance to run Start; until then LaunchPlacement does nothing.
    /// </summary>
    private static CMRPlayhavenInterface m_instance = null;
    private void Start()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }
        else
        {                        
            Destroy(gameObject);
            Debug.LogError("Two playhaven interfaces created! One of them (the latter) destroyed and discarded.");
        }        
    }

    public static void LaunchPlacement(CMRPlacement placement)
    {
        if (m_instance != null)
        {
            // Array.Find returns the first matching entry, so if a placement is listed twice only
            // the first entry is used. A placement that is not listed gives null and is skipped.
            CMRPlayHavenRequest request = Array.Find(m_instance.m_requests, r => r.PlacementToUse == placement);
            if (request != null)
            {
                request.ContentRequester.Request();
            }
        }
    }
};
