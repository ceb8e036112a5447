/*
 * Creates and owns one engine-sound player for the current car. SetEngine picks a prefab path from
 * the car name GameManager reports, instantiates it, and binds its EngineSoundPlayer to the given
 * car object. DestroyEngine terminates and destroys that player, and calling SetEngine again tears
 * down the previous one first.
 */
using System;
using UnityEngine;

public class EngineSoundContainer : MonoBehaviour
{
    private EngineSoundPlayer audioEnginePlayer;

    public EngineSoundPlayer GetEnginePlayer() {
        return audioEnginePlayer;
    }
    /// <summary>
    /// Terminate runs before the object is destroyed; the field is cleared only when the player's
    /// GameObject is non-null.
    /// </summary>
    public void DestroyEngine() {
        if (audioEnginePlayer != null) {
            audioEnginePlayer.Terminate();
            if (audioEnginePlayer.gameObject != null ) {
                GameObject.Destroy(audioEnginePlayer.gameObject);
                audioEnginePlayer = null;
            }
        }
    }
    public void SetEngine(GameObject car)  {
        String carName = GameManager.GetCurrentCarName();

        if (audioEnginePlayer != null) {
            DestroyEngine();
            DebugLite.LogWarning("Destroying previous engine player to switch to " + carName + " prefab");
        }
        
        UnityEngine.Object audioPrefab = null;
        // Each base name and its "2" variant share one prefab; a name matching no case leaves
        // audioPrefab null.
        switch (carName) {
            case "Focus":
            case "Focus2":
                audioPrefab = Resources.Load("Prefabs/Audio/EngineSoundFocus");
                break;
            case "Sierra":
            case "Sierra2":
                audioPrefab = Resources.Load("Prefabs/Audio/EngineSoundCosworth");
                break;
            case "Lancer":
            case "Lancer2":
                audioPrefab = Resources.Load("Prefabs/Audio/EngineSoundLancer");
                break;
            case "Impreza":
            case "Impreza2":
                audioPrefab = Resources.Load("Prefabs/Audio/EngineSoundScooby");
                break;
            case "Mini":
            case "Mini2":
                audioPrefab = Resources.Load("Prefabs/Audio/EngineSoundMini");
                break;
            case "Stratos":
            case "Stratos2":
                audioPrefab = Resources.Load("Prefabs/Audio/EngineSoundStratos");
                break;
        }

        GameObject instanceObj = GameObject.Instantiate(audioPrefab) as GameObject;
        audioEnginePlayer = instanceObj.GetComponent(typeof(EngineSoundPlayer)) as EngineSoundPlayer;
        
        
        // Logs and returns without binding if the instantiated prefab has no EngineSoundPlayer
        // component.
        if (audioEnginePlayer == null) {
            DebugLite.LogError("Unable to instantiate engine sound '" + carName);
            return;
        }

        audioEnginePlayer.SetBinding(car);
    }
}
