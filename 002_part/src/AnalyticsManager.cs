using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Manages the upload and interaction with FluryAnalytics
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    #region Unity Fields
    /// <summary>
    /// API Keys for Flurry
    /// </summary>
    public string m_apiKey;

    /// <summary>
    /// Debug Mode for the manager
    /// </summary>
    public bool m_debugMode;
    #endregion Unity Fields

    #region Private Fields
    /// <summary>
    /// The instance of this Analytics Manager
    /// </summary>
    private static AnalyticsManager m_instance;

    /// <summary>
    /// Are there Events and Errors to upload?
    /// </summary>
    private bool m_uploadEvents = false;

    /// <summary>
    /// A queue of the events and errors to upload
    /// </summary>
    private Queue<BaseEvent> m_eventsQueue = new Queue<BaseEvent>();

    /// <summary>
    /// The class that interfaces with the Flurry Analytics system
    /// </summary>
    private FlurryAnalytics m_myAnalytics = new FlurryAnalytics();

    /// <summary>
    /// The full path to the saved log of events and errors
    /// </summary>
    private string m_savedAnalyticsEventsPath;

    /// <summary>
    /// Event Identification Tag that increments to show order of event
    /// </summary>
    private int m_incrementalTag = 0;

    /// <summary>
    /// Total tics on screen
    /// </summary>
    private long m_onScreenTicks = 0;

    /// <summary>
    /// Reference tics for calculation of total time on screen
    /// </summary>
    private long m_referenceTicks = 0;

    /// <summary>
    /// Analytics debug log writer
    /// </summary>
    private StreamWriter m_logWriter;

    /// <summary>
    /// Analytics debug log filestream
    /// </summary>
    private FileStream m_logFileStream;
    #endregion Private Fields

    #region Public Properties
    /// <summary>
    /// Gets the instance of this manager
    /// </summary>
    public static AnalyticsManager Instance
    {
        get { return m_instance; }
    }


    // Set in by Awake
    /// <summary>
    /// Sets the userID for events uploaded to Flurry Analytics
    /// This is used to identify different people using product
    /// </summary>
    public string SSID { get; protected set; }
    #endregion Public Properties

    #region Unity Messages
    /// <summary>
    /// On Awake, set up the paths and create the manager if it doesn't exist already
    /// </summary>
    private void Awake()
    {
        m_savedAnalyticsEventsPath = Application.temporaryCachePath + "/" + "AnalyticsEventsAndErrors.txt";

        // Only the first manager does any set-up. Later instances leave the paths set and nothing
        // else, and Instance keeps pointing at the first one.
        if (m_instance == null)
        {
            m_instance = this;

            if (m_debugMode)
            {
                string directoryPath = Application.temporaryCachePath + "/" + m_debugLogFolder;
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                // The debug log is appended to across sessions, not recreated.
                m_logFileStream = new FileStream(directoryPath + "/" + m_debugLogFileName, 
                                FileMode.Append, FileAccess.Write);
                m_logWriter = new StreamWriter(m_logFileStream);
                m_logWriter.AutoFlush = true;
            }
            // Saved events are loaded before the Launch event is logged, so the backlog stays
            // ahead of this session's events in the queue.
            LoadEvents();
            InitialiseAnalytics();

            LogEvent(new AppEvent(AppEvent.AppEventType.Launch));
            // On-screen timing starts only after set-up and the Launch event.
            m_referenceTicks = DateTime.UtcNow.Ticks;
        }
    }

    /// <summary>
    /// Per frame update
    /// </summary>
    private void Update()
    {
        m_myAnalytics.Update();
    }

    /// <summary>
    /// When pausing and restarting the app
    /// </summary>
    /// <param name="pause">Whether to pause the app</param>
    public void OnApplicationPauseFirst(bool pause)
    {
        if (pause)
        {
            LogEvent(new AppEvent(AppEvent.AppEventType.Pause));
            // Only on-screen time between a launch or resume and this pause is added to the
            // running total.
            m_onScreenTicks += DateTime.UtcNow.Ticks - m_referenceTicks;
        }
        else
        {
            LogEvent(new AppEvent(AppEvent.AppEventType.Resume));
            // The reference is reset so that time spent paused is not counted.
            m_referenceTicks = DateTime.UtcNow.Ticks;
        }
    }

    /// <summary>
    /// Runs whenever the application is quit or killed
    /// This logs the exit event with the total time on screen
    /// and saves anything that was not uploaded for retrying later (next session)
    /// </summary>
    private void OnApplicationQuit()
    {
        DebugLite.Log("AnalyticsManager - Application Quit");
        BaseEvent exitEvent = new AppEvent(AppEvent.AppEventType.Exit);
        // This adds the time since the last launch or resume. It is correct only if the app was
        // not left paused when it quit.
        m_onScreenTicks += DateTime.UtcNow.Ticks - m_referenceTicks;
        // The tick total is read as a time of day. Only hours, minutes and seconds come out, so
        // 3723 seconds on screen gives "01:02:03", and any whole days are not shown.
        DateTime onScreenTime = new DateTime(m_onScreenTicks);
        exitEvent.EventDictionary.Add("Total On Screen Time", string.Format("{0,2:D2}:{1,2:D2}:{2,2:D2}",
            onScreenTime.Hour.ToString("D2"), onScreenTime.Minute.ToString("D2"), onScreenTime.Second.ToString("D2")));
        LogEvent(exitEvent);
        // Quitting from the background keeps the file saved at the pause; the cleared queue would
        // overwrite it.
        if (m_analyticsEnabled)
            SaveEvents();

        if (m_debugMode)
        {
            if (m_logWriter != null)
            {
                m_logWriter.Close();
            }

            if (m_logFileStream != null)
            {
                m_logFileStream.Close();
            }
        }

        m_myAnalytics.CloseAnalytics();
    }
    #endregion Unity Messages

    #region Public Methods
    /// <summary>
    /// Logs the event of an BaseEvent Type
    /// </summary>
    /// <param name="logEvent">BaseEvent to log</param>
    public void LogEvent(BaseEvent logEvent)
    {
        // While disabled, events are not queued or numbered at all. They are not kept for later
        // either.
        if (!m_analyticsEnabled)
        {
            DebugLite.LogWarning(string.Format("The Analytics System is Disabled and will not log the event: {0}", logEvent.ToString()));
            return;
        }

        // The indexer overwrites any existing ID. The tag starts from 0 again every session, so
        // IDs only order events within one session.
        logEvent.EventDictionary["00_ID"] = (m_incrementalTag++).ToString();
        m_eventsQueue.Enqueue(logEvent);

        if (m_debugMode)
        {
            if (m_logWriter != null)
            {
                m_logWriter.WriteLine(logEvent.ToString());
            }
            DebugLite.Log(logEvent.ToString());
        }
    }

    /// <summary>
    /// Spams the hopper with any events or errors that need to be logged
    /// and saves down anything still left in the queue.
    /// </summary>
    public void UploadEvents()
    {
        // Sending only happens on iOS. On other platforms the queue just keeps growing until it is
        // saved on quit.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Put whatever we have into the buffer and send if connection has been made
            int count = m_eventsQueue.Count;
            for (int i = 0; i < count; ++i)
            {
                LogEventToAnalytics(m_eventsQueue.Dequeue());
            }

            // Send any events that were still in the SDK buffer
            m_myAnalytics.UploadEvents();

            // Save off the queue in case we didn't send any events across
            SaveEvents();
            // This stays true while any event could not be sent.
            m_uploadEvents = m_eventsQueue.Count > 0;
        }
    }
    #endregion Public Methods

    #region Private Methods
    /// <summary>
    /// Initialise the analytics manager
    /// </summary>
    private void InitialiseAnalytics()
    {
        SSID = SystemInfo.deviceUniqueIdentifier;
        Dictionary<string, string> settings = new Dictionary<string, string>();
        settings.Add("ApiKey", m_apiKey);
        settings.Add("UserId", SSID);
        m_myAnalytics.InitialiseAnalytics(settings);
    }

    /// <summary>
    /// Log an event on an external analytics system
    /// </summary>
    /// <param name="logEvent">Event we want to log</param>
    private void LogEventToAnalytics(BaseEvent logEvent)
    {
        // Unknown events are dropped: they are neither sent nor re-queued. Types other than Event
        // and Error are also not re-queued while the network is reachable.
        if (logEvent.Type != BaseEvent.BaseEventType.Unknown)
        {
            Dictionary<string, object> eventDictionary = new Dictionary<string, object>();
            eventDictionary.Add("Name", logEvent.Name);
            eventDictionary.Add("Params", logEvent.EventDictionary);
            // When there is no network, the SDK is not called at all, and the event goes straight
            // back into the queue.
            if (Application.internetReachability == NetworkReachability.NotReachable ||
                (logEvent.Type == BaseEvent.BaseEventType.Event && !m_myAnalytics.LogEvent(eventDictionary)) ||
                (logEvent.Type == BaseEvent.BaseEventType.Error && !m_myAnalytics.LogError(eventDictionary)))
            {
                // If we got an error, log it in our event queue so it could be saved for another attempt
                m_eventsQueue.Enqueue(logEvent);
            }

            if (m_debugMode)
            {
                if (m_logWriter != null)
                {
                    m_logWriter.WriteLine("Sending: " + logEvent.ToString());
                }
                if (DebugLite.m_chatty)
                {
                    DebugLite.Log("Sending: " + logEvent.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Save a log of events and errors to the documents folder for later retrieval
    /// </summary>
    private void SaveEvents()
    {
        // FileMode.Create truncates the file, so each save fully replaces the previous session's
        // backlog. An empty queue writes a file that holds only a zero count.
        using (FileStream stream = new FileStream(m_savedAnalyticsEventsPath, FileMode.Create, FileAccess.Write))
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                if (DebugLite.m_chatty)
                {
                    DebugLite.Log("Saving " + m_eventsQueue.Count.ToString() +
                        " Analytics Events at: " + m_savedAnalyticsEventsPath);
                }

                long overflowFilePosition = 0;
                long eventFilePosition = 0;
                long compareFilePosition = 0;

                BaseEvent[] logs = m_eventsQueue.ToArray();
                overflowFilePosition = stream.Position;
                // This count is only a placeholder. It is overwritten at overflowFilePosition once
                // the number of events actually written is known.
                writer.Write(logs.Length);

                int savedEventSoFar = 0;
                // Events are written newest first, so when the size limit is hit it is the oldest
                // events that get dropped. LoadEvents reverses them again through a stack.
                for (int i = logs.Length - 1; i >= 0; --i)
                {
                    eventFilePosition = stream.Position;
                    writer.Write((int)logs[i].Type);
                    writer.Write(logs[i].Name);
                    writer.Write(logs[i].EventDictionary.Count);

                    foreach (KeyValuePair<string, string> pair in logs[i].EventDictionary)
                    {
                        writer.Write(pair.Key);
                        writer.Write(pair.Value);
                    }

                    // Check if we are running out of room, if so, clip the file and write down an Analytics Overflow event
                    compareFilePosition = stream.Position;
                    // The limit is checked after the whole event has been written, so the event
                    // that crosses it is the one removed. The 69 bytes held back leave room for
                    // the Overflow record written below. With the default of 50 KB, clipping
                    // starts once the stream passes 51200 - 69 = 51131 bytes.
                    if (compareFilePosition > 1024 * m_maxSaveFileLimitInKb - 69)
                    {
                        // Let's reuse some code, they say it makes you a better programmer
                        stream.Position = overflowFilePosition;
                        // The count covers the events saved so far plus the Overflow record about
                        // to be written, so LoadEvents reads exactly that many records.
                        writer.Write(savedEventSoFar + 1);

                        // This cuts off the partly written event that crossed the limit. The
                        // Overflow record is then written in its place.
                        stream.SetLength(eventFilePosition);
                        stream.Position = eventFilePosition;

                        // This counts every event from index i down to 0. That includes the
                        // current one and all older ones not yet written.
                        int lostEvents = logs.Length - savedEventSoFar;
                        if (m_debugMode && m_logWriter != null && DebugLite.m_chatty)
                        {
                            string logString = "Discarded " + lostEvents.ToString() + " event(s) to fit " + m_maxSaveFileLimitInKb + "K file limit!";
                            m_logWriter.WriteLine(logString);
                            DebugLite.Log(logString);
                        }

                        // An older Overflow record that is now being dropped carries its own tally
                        // forward. Its "Lost Events" value is added, minus 1 because that record
                        // was already counted as lost itself. For example, 5 unsaved events, one
                        // of them an Overflow record with "Lost Events" = 10, give 5 + 10 - 1 =
                        // 14.
                        for (int j = 0; j <= i; ++j)
                        {
                            if (logs[j].Name == "Overflow")
                            {
                                foreach (KeyValuePair<string, string> pair in logs[j].EventDictionary)
                                {
                                    if (pair.Key == "Lost Events")
                                    {
                                        int additionalEvents;
                                        if (Int32.TryParse(pair.Value, out additionalEvents))
                                        {
                                            lostEvents += additionalEvents - 1;
                                        }
                                        if (m_debugMode && m_logWriter != null && DebugLite.m_chatty)
                                        {
                                            string logString = "Recovered " + additionalEvents.ToString() + " Overflow event(s) to maintain tally";
                                            m_logWriter.WriteLine(logString);
                                            DebugLite.Log(logString);
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                        // This hand-writes a record in the same layout as the loop above: type,
                        // name, pair count, then the pairs.
                        writer.Write(1);
                        writer.Write("Overflow");
                        writer.Write(2);
                        writer.Write("TimeStamp");
                        writer.Write(System.DateTime.UtcNow.ToString());
                        writer.Write("Lost Events");
                        writer.Write(lostEvents.ToString());
                        return;
                    }

                    savedEventSoFar++;
                }

                // Without an overflow, the placeholder count is backpatched with the real number
                // of events.
                stream.Position = overflowFilePosition;
                writer.Write(savedEventSoFar);
            }
        }
    }

    /// <summary>
    /// Load a log of remaining events and errors from the documents folder
    /// </summary>
    private void LoadEvents()
    {
        if (File.Exists(m_savedAnalyticsEventsPath))
        {
            using (FileStream stream = new FileStream(m_savedAnalyticsEventsPath, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    DebugLite.Log("Loading Analytics Events and Errors at: " + m_savedAnalyticsEventsPath);
                    try
                    {
                        // This replaces the current queue. Any events queued before the load are
                        // discarded.
                        m_eventsQueue = new Queue<BaseEvent>();
                        // Events were saved newest first, so pushing and then popping them
                        // restores oldest-first order in the queue.
                        Stack<BaseEvent> logStack = new Stack<BaseEvent>();

                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; ++i)
                        {
                            BaseEvent logEvent = new BaseEvent();
                            logEvent.EventDictionary.Clear();
                            logEvent.Type = (BaseEvent.BaseEventType)reader.ReadInt32();
                            logEvent.Name = reader.ReadString();

                            int dictionaryCount = reader.ReadInt32();
                            for (int j = 0; j < dictionaryCount; ++j)
                            {
                                string key = reader.ReadString();
                                string value = reader.ReadString();

                                // If a key appears twice, the first value is kept.
                                if (!logEvent.EventDictionary.ContainsKey(key))
                                {
                                    logEvent.EventDictionary.Add(key, value);
                                }
                            }

                            logStack.Push(logEvent);
                        }

                        while (logStack.Count > 0)
                        {
                            m_eventsQueue.Enqueue(logStack.Pop());
                        }
                    }
                    catch (Exception e)
                    {
                        DebugLite.Log(string.Format("Could not Load Event Logs from File: {0}, Error: {1}", m_savedAnalyticsEventsPath, e.Message));
                    }
                }
            }
        }
    }
    #endregion Private Methods

    /// <summary>
    /// Absolute max save file size
    /// </summary>
    public int m_maxSaveFileLimitInKb = 50;

    /// <summary>
    /// Temporary folder Log Directory
    /// </summary>
    public string m_debugLogFolder = "AnalyticsLogs";

    /// <summary>
    /// Temporary Folder Log File
    /// </summary>
    public string m_debugLogFileName = "Log.txt";

    /// <summary>
    /// Is the analytics engine masterswitched on or off
    /// </summary>
    private bool m_analyticsEnabled = true;

    /// <summary>
    /// Enable or disable the Analytics System
    /// </summary>
    /// <param name="enable">True if we wish to enable the system</param>
    public void EnableAnalytics(bool enable)
    {
        m_analyticsEnabled = enable;
        if (m_analyticsEnabled)
        {
            // Loading replaces the queue with the file's contents.
            LoadEvents();
        }
        else
        {
            // The queue is saved before it is cleared, so events pending when analytics is turned
            // off are kept on disk. Enabling again loads them back.
            SaveEvents();
            m_eventsQueue.Clear();
            m_uploadEvents = false;
        }
    }
}
