/*
 * Builds an analytics event whose m_name is a fixed display label chosen from the event type;
 * callers then fill EventDictionary with key/value pairs. AnalyticsReporter creates one of these
 * per report and passes it to AnalyticsManager.LogEvent.
 */
using UnityEngine;

public class RallyEvent : BaseEvent
{

    public enum RallyEventType
    {
        Setup
        ,Memory
        ,GameConfig
        ,HostConfig
        ,Damage
        ,Stage
        ,Progress
        ,RallyPos
        ,ChampPos
        ,GameCenter
        ,Achievement
        ,SocialScore
        ,Website
        ,Calibration
    }

    public RallyEvent(RallyEvent.RallyEventType type)
    {
        // Every enum member has a case. The default branch only runs for an integer cast to
        // RallyEventType outside the listed values, labelling it "Unknown" after logging an error.
        switch (type)
        {
            case RallyEventType.Setup:
                m_name = "Setup";
                break;
            case RallyEventType.Memory:
                m_name = "Memory";
                break;
            // Several labels contain spaces and differ from the member name, so they cannot be
            // produced with type.ToString().
            case RallyEventType.GameConfig:
                m_name = "Game Config";
                break;
            case RallyEventType.Damage:
                m_name = "Damage";
                break;
            case RallyEventType.Stage:
                m_name = "Stage";
                break;
            case RallyEventType.Progress:
                m_name = "Progress";
                break;
            case RallyEventType.HostConfig:
                m_name = "Host Config";
                break;
            case RallyEventType.RallyPos:
                m_name = "Rally Place";
                break;
            case RallyEventType.ChampPos:
                m_name = "Champ Place";
                break;
            case RallyEventType.GameCenter:
                m_name = "Game Center";
                break;
            case RallyEventType.Achievement:
                m_name = "Achievement";
                break;
            case RallyEventType.SocialScore:
                m_name = "Social Score";
                break;
            case RallyEventType.Website:
                m_name = "Website";
                break;
            case RallyEventType.Calibration:
                m_name = "Calibration";
                break;
            default:
                DebugLite.LogError("Unknown RallyEvent: " + type);
                m_name = "Unknown";
                break;
        }
    }
}
