/*
 * Measures frame times during a race and writes them to CSV files. Initialise finds the car, race
 * control and cats-eye manager in the scene and sizes three result arrays. The owner then calls
 * Update once per frame with the frame time. Each call adds that time into the slot for the
 * current checkpoint and test once an idle period has passed, and turns a finished slot into an
 * average before moving to the next test, the next checkpoint, or writing the log. The returned
 * test type tells the caller what to render, and GetTakeScreenshot with TakeScreenshot lets it
 * save one image per checkpoint.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

public class DebugProfiler
{ 
    /// <summary>
    /// The first five values are the render tests run in turn at each checkpoint. TEST_MAX and
    /// RUN_ALL_TESTS both equal 5, which is that count, and passing TEST_MAX to Initialise runs all
    /// five. PARTICLES and AUTO_DRIVE come after it and take their own paths in Update and
    /// WriteLogFile.
    /// </summary>
    public enum ProfileTestType
    {
        RENDER_ALL,
        NO_CAR,
        NO_TRACK,
        TRACK_ONLY,
        THIRTY_FPS_FIXED_UPDATE,
        TEST_MAX,
        RUN_ALL_TESTS = TEST_MAX,
        PARTICLES,
        AUTO_DRIVE
    }

    // Track name
    private string trackName;

    // Arrays to hold test times...
    private float[] m_frameTimes;
    /// <summary>
    /// Running sum of frame times since the last test ended. It decides when the idle period is
    /// over and when a screenshot may be taken, and it goes back to zero whenever a test finishes.
    /// </summary>
    private float m_totalFrameTime;
    /// <summary>
    /// Worst single frame time seen in each slot. Slots are indexed as checkpoint * tests-to-run +
    /// test number, except in AUTO_DRIVE, where the index is the cats-eye ID.
    /// </summary>
    private float[] m_peakFrameTimes;
    /// <summary>
    /// Whole-number percentage of the captured frames in each slot that took longer than
    /// m_targetFrameTime.
    /// </summary>
    private int[] m_percentageOfFramesOverTarget;

    // Length of time of each profile
    private float m_profileDuration = 5f;

    // Duration of idle time before profiler data is captured
    private float m_idleDuration = 10f;

    // Managers
    private CatseyesManager m_catseyeManager;
    private CMR2Car m_car;
    private RaceControl m_raceControl;

    // The current checkpoint the profiler is testing.
    private int m_currentCheckpoint;
    private int m_numberOfCheckpoints;

    // Keep track of the number of frames that we have captured.
    private int m_numberOfFramesCaptured;
    private int m_numberOfFramesOverTarget;

    /// <summary>
    /// Frame budget of 0.03 s; a captured frame longer than this counts as over target.
    /// </summary>
    private float m_targetFrameTime = 30f/1000f;

    // What test we're currently running...
    private ProfileTestType m_testType;

    // A flag to allow us to take a screenshot after the car drives
    // to the next checkpoint, but before the profiling begins.
    private bool m_takeScreenShot;
    /// <summary>
    /// Seconds of m_totalFrameTime that must pass before GetTakeScreenshot returns true. This is
    /// less than the 10 s idle at a new checkpoint, so the shot comes before capture begins there.
    /// </summary>
    private float m_takeScreenshotDelay = 5f;
    private Texture2D m_screenShot;

    // reference to number of tests to complete before we stop
    private int m_numberOfTestsToRun;
    private int m_numberOfTestsCompleted;
    /// <summary>
    /// Cats-eye ID whose data is being gathered in AUTO_DRIVE. When the current ID differs from it,
    /// this slot is closed off and the field moves on.
    /// </summary>
    private int m_prevDataIndex;
    private int m_firstTestIndex;

    /// <summary>
    /// Initialise the DebugProfiler
    /// </summary>
    public void Initialise(ProfileTestType testType)
    {
		// Write out any profile info from a previous run....
        if (m_frameTimes != null)
        {
            // Flushes the earlier results before the arrays are replaced below, so calling
            // Initialise again keeps the previous race's data.
            WriteLogFile();
        }

        // The scene objects are found by name. The checkpoint count and the PARTICLES and
        // AUTO_DRIVE setup below rely on the cats-eye manager and car found here.
        GameObject obj = GameObject.Find("CatseyesManager");
        if (obj != null)
        {
            m_catseyeManager = (obj.GetComponent(typeof(CatseyesManager))) as CatseyesManager;
        }

        obj = GameObject.Find("RaceControl(Clone)");
        if (obj != null)
        {
            m_raceControl = (obj.GetComponent(typeof(RaceControl))) as RaceControl;
        }

        obj = GameObject.Find("Car(Clone)");
        if (obj != null)
        {
            m_car = (obj.GetComponent(typeof(CMR2Car))) as CMR2Car;          
        }

        // TEST_MAX runs every render test: five per checkpoint, starting at RENDER_ALL, with
        // Update stepping m_testType up by one after each. Any other value runs just that one
        // test.
        if (testType == ProfileTestType.TEST_MAX)
        {
            m_numberOfTestsToRun = (int)ProfileTestType.RUN_ALL_TESTS;
            m_testType = ProfileTestType.RENDER_ALL;
        }
        else
        {
            m_numberOfTestsToRun = 1;
            m_testType = testType;
        }

        // Determine number of checkpoints, including the start / finish line...
        m_numberOfCheckpoints = m_catseyeManager.GetCheckPointCount() + 1;

        // The particle test stays at one spot and runs 20 tests. It starts the car's debug surface
        // at BUSH and steps it up after each test.
        if (m_testType == ProfileTestType.PARTICLES)
        {
          m_numberOfCheckpoints = 1;
          m_numberOfTestsToRun = 20;
          m_car.debugSurfaceType = Surfaces.BUSH;
          m_car.car.testFullParticleEmissionRate = true;
          m_car.car.hideParticles = false;
        }

        // Auto drive has no fixed checkpoints. Its slots are cats-eye IDs, so 1024 slots are made
        // and each cats eye passed counts as one completed test.
        if (m_testType == ProfileTestType.AUTO_DRIVE)
        {
          m_numberOfCheckpoints = 1;
          m_numberOfTestsToRun = 1024;
          m_car.car.hideParticles = false;
        }

        // Example: a checkpoint count of 4 plus one gives 5 checkpoints; with all five tests that
        // is 25 slots in each array.
        m_frameTimes = new float[m_numberOfCheckpoints * m_numberOfTestsToRun];
        m_peakFrameTimes = new float[m_numberOfCheckpoints * m_numberOfTestsToRun];
        m_percentageOfFramesOverTarget = new int[m_numberOfCheckpoints * m_numberOfTestsToRun];

        m_currentCheckpoint = 0;

        m_numberOfFramesCaptured = 0;

        m_takeScreenShot = true;

        m_numberOfTestsCompleted = 0;

        trackName = GameManager.GetCurrentTrackName();
    }

    /// <summary>
    /// Update the DebugProfiler
    /// </summary>
    public ProfileTestType Update(float frameTime)
    {
        m_totalFrameTime += frameTime;

        // The car is held idle on every call; only the AUTO_DRIVE branch below sets it back to
        // false in the same call.
        m_car.idle = true;
        // Example: checkpoint 2 with five tests to run and three completed gives slot 2 * 5 + 3 =
        // 13.
        int dataIndex = (m_currentCheckpoint * m_numberOfTestsToRun) + m_numberOfTestsCompleted;

        if (m_testType == ProfileTestType.AUTO_DRIVE)
        {
            // Auto drive never waits, so every frame counts from the start.
            m_idleDuration = 0.0f;
            dataIndex = m_catseyeManager.GetCurrentCatsEyeID();
        }

        // Frames before m_idleDuration has passed are not recorded. That is 10 s at first and
        // after each checkpoint skip, and 1 s between tests at the same checkpoint.
        if (m_totalFrameTime > m_idleDuration)
        {
            m_frameTimes[dataIndex] += frameTime;
            m_peakFrameTimes[dataIndex] = Mathf.Max(frameTime, m_peakFrameTimes[dataIndex]);
            m_numberOfFramesCaptured++;

            if (frameTime > m_targetFrameTime)
            {
                ++m_numberOfFramesOverTarget;
            }
        }

        if (m_testType == ProfileTestType.PARTICLES)
        {
          // A test ends when the summed captured time in its slot reaches 5 s, not after a fixed
          // number of frames. The sum is then divided by the frame count to give the average; for
          // example, 150 frames summing to 5.0 s store about 0.0333.
          if (m_frameTimes[dataIndex] >= m_profileDuration)
          {
            m_frameTimes[dataIndex] /= m_numberOfFramesCaptured;
            // Integer percentage: 12 frames over target out of 150 gives 1200 / 150 = 8.
            m_percentageOfFramesOverTarget[dataIndex] = (m_numberOfFramesOverTarget * 100) / m_numberOfFramesCaptured;
            m_totalFrameTime = 0.0f;
            m_numberOfFramesCaptured = 0;
            m_numberOfFramesOverTarget = 0;
            m_idleDuration = 1.0f;
            m_numberOfTestsCompleted++;

            // The car is put back at its current cats eye before the next surface is tried.
            m_catseyeManager.ResetCar(m_car, m_catseyeManager.GetCurrentCatsEyeID());

            // The last of the 20 tests runs with particles hidden, giving the baseline row that
            // WriteLogFile names NO PARTICLES.
            if (m_numberOfTestsCompleted == (m_numberOfTestsToRun - 1))
            {
              m_car.car.hideParticles = true;
            }

            if (m_numberOfTestsCompleted >= m_numberOfTestsToRun)
            {
              WriteLogFile();

              Application.Quit();
            }
            else
            {
              m_car.debugSurfaceType++;
            }
          }
        }
        else if (m_testType == ProfileTestType.AUTO_DRIVE)
        {
          m_car.idle = false;

          // The slot is the cats eye the car is at now; data gathered since the last change
          // belongs to m_prevDataIndex.
          dataIndex = m_catseyeManager.GetCurrentCatsEyeID();

          // If we have come to a new cats eye sentry then store the data for the previous one
          if (dataIndex != m_prevDataIndex)
          {
            // Closes the previous cats eye's slot with its average and over-target share.
            // m_prevDataIndex starts at 0, so the first slot closed is ID 0.
            m_frameTimes[m_prevDataIndex] /= m_numberOfFramesCaptured;
            m_percentageOfFramesOverTarget[m_prevDataIndex] = (m_numberOfFramesOverTarget * 100) / m_numberOfFramesCaptured;
            m_totalFrameTime = 0.0f;
            m_numberOfFramesCaptured = 0;
            m_numberOfFramesOverTarget = 0;
            m_idleDuration = 0.0f;
            // Counts cats eyes passed; WriteLogFile writes this many rows in AUTO_DRIVE.
            m_numberOfTestsCompleted++;

            if (m_numberOfTestsCompleted >= m_numberOfTestsToRun)
            {
              WriteLogFile();

              m_numberOfTestsCompleted = 0;

              Application.Quit();
            }

            m_prevDataIndex = dataIndex;
          }
        }
        else if (m_frameTimes[dataIndex] >= m_profileDuration)
        {
            m_frameTimes[dataIndex] /= m_numberOfFramesCaptured;
            m_percentageOfFramesOverTarget[dataIndex] = (m_numberOfFramesOverTarget * 100) / m_numberOfFramesCaptured;
            m_totalFrameTime = 0.0f;
            m_numberOfFramesCaptured = 0;
            m_numberOfFramesOverTarget = 0;
            m_idleDuration = 1.0f;
            m_numberOfTestsCompleted++;

            // When every test for this checkpoint is done, the car moves on. Otherwise only the
            // test type advances and the car stays where it is.
            if (m_numberOfTestsCompleted >= m_numberOfTestsToRun)
            {
                m_currentCheckpoint++;
                m_numberOfTestsCompleted = 0;

                // With all tests running, the type goes back to RENDER_ALL for the next
                // checkpoint; a single test keeps its own type.
                if (m_numberOfTestsToRun > 1)
                {
                    m_testType = ProfileTestType.RENDER_ALL;
                }

                // A new checkpoint gets the full 10 s idle and one more screenshot.
                m_idleDuration = 10f;

                m_takeScreenShot = true;

                // Skip the car to the next checkpoint.
                if (!m_catseyeManager.SkipCarToNextCheckpoint(m_car))
                {
                    WriteLogFile();
                    RaceManager.NextTrack();
                }
                else
                {
                    m_raceControl.ResetCar();
                }
            }
            else
            {
                // Steps through the render tests in enum order: RENDER_ALL, NO_CAR, NO_TRACK,
                // TRACK_ONLY, THIRTY_FPS_FIXED_UPDATE.
                m_testType = (ProfileTestType)(m_testType + 1);
            }
        }

        // The caller compares this with the type it last saw to decide when to change what is
        // rendered.
        return m_testType;
    }

    /// <summary>
    /// Write data out to a log file.
    /// </summary>
    public void WriteLogFile()
    {
        // Determine where to write log to....
        string filepath = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
        // Removes five characters and then everything from the last '/'. A data path of
        // /proj/Game/Assets becomes /proj/Game, and the folder name is added to that.
        filepath = filepath.Substring(0, filepath.LastIndexOf('/'));
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            filepath += "/Documents";
        }
        else
        {
            filepath += "/Temp";
        }

        // Each branch appends to its own CSV file and writes a header line on every call, so
        // repeated calls add a new block to the same file.
        if (m_testType == ProfileTestType.PARTICLES)
        {
          string particleFilepath = filepath + "/" + trackName + "ProfileParticleData.csv";

          StreamWriter particleFile = new StreamWriter(particleFilepath, true);

          string particleBuffer = "PARTICLE NAME,AVERAGE FRAME TIME,PEAK FRAME TIME,AVERAGE FPS,% OF FRAMES OVER TARGET";
          particleFile.WriteLine(particleBuffer);

          // One row per particle test. The row name is the Surfaces value whose number equals the
          // row index, and the final row is the run with particles hidden.
          for (int i = 0; i < m_numberOfTestsToRun; i++)
          {
            string name = ((Surfaces)i).ToString();

            if ( i == (m_numberOfTestsToRun - 1))
            {
              name = "NO PARTICLES";
            }

            // FPS is the whole part of one over the average frame time: 0.0333 s gives 30.
            int fps = (int)(1f / m_frameTimes[i]);
            particleBuffer = name + "," + m_frameTimes[i] + "," + m_peakFrameTimes[i] + "," + fps + "," + m_percentageOfFramesOverTarget[i];
            particleFile.WriteLine(particleBuffer);
          }

          particleFile.Close();
        }
        else if (m_testType == ProfileTestType.AUTO_DRIVE)
        {
          string autoDriveFilepath = filepath + "/" + trackName + "ProfileAutoDriveData.csv";

          StreamWriter autoDriveFile = new StreamWriter(autoDriveFilepath, true);

          string autoDriveBuffer = "CATS EYE,AVERAGE FRAME TIME,PEAK FRAME TIME,AVERAGE FPS,% OF FRAMES OVER TARGET";
          autoDriveFile.WriteLine(autoDriveBuffer);

          // Rows cover cats-eye IDs from 0 up to one less than the number passed.
          for (int i = 0; i < m_numberOfTestsCompleted; i++)
          {
            int fps = (int)(1f / m_frameTimes[i]);
            autoDriveBuffer = i + "," + m_frameTimes[i] + "," + m_peakFrameTimes[i] + "," + fps + "," + m_percentageOfFramesOverTarget[i];
            autoDriveFile.WriteLine(autoDriveBuffer);
          }

          autoDriveFile.Close();
        }
        else
        {
          string profilerFilepath = filepath + "/" + trackName + "ProfileData.csv";

          StreamWriter profilerFile = new StreamWriter(profilerFilepath, true);

          string buffer = "TRACK NAME,CHECKPOINT,TEST,AVERAGE FRAME TIME,PEAK FRAME TIME,AVERAGE FPS,% OF FRAMES OVER TARGET";
          profilerFile.WriteLine(buffer);

          // Rows are written for every checkpoint but the last of m_numberOfCheckpoints.
          for (int i = 0; i < (m_numberOfCheckpoints - 1); i++)
          {
            for (int j = 0; j < m_numberOfTestsToRun; j++)
            {
              int index = (i * m_numberOfTestsToRun) + j;
              // With all tests running, the name is the enum value equal to j. With one test, j is
              // always 0, so the running type's name is used instead.
              string testName = ((ProfileTestType)(j)).ToString();

              if ( m_numberOfTestsToRun == 1 )
              {
                testName = m_testType.ToString();
              }

              int fps = (int)(1f / m_frameTimes[index]);
              buffer = trackName + "," + i + "," + testName + "," + m_frameTimes[index] + "," + m_peakFrameTimes[index] + "," + fps + "," + m_percentageOfFramesOverTarget[index];
              profilerFile.WriteLine(buffer);
            }
          } 

          profilerFile.Close();
        }
    }

    /// <summary>
    /// Take a screenshot of the app at the view of the first profile test.
    /// </summary>
    /// <returns></returns>
    public IEnumerator TakeScreenshot()
    {
        // Waits for the end of the frame so ReadPixels reads the finished frame.
        yield return new WaitForEndOfFrame();

        // Determine where to write log to....
        string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
        path = path.Substring(0, path.LastIndexOf('/'));
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            path += "/Documents";
        }
        else
        {
            path += "/Temp";
        }
        
        // Determine what name to use for the screenshots.
        string filepath = path + "/" + trackName + "Screenshot" + m_currentCheckpoint + ".png";

        // FileMode.Create replaces any earlier shot of the same track and checkpoint.
        FileStream fileStream = new FileStream(filepath, FileMode.Create);
        BinaryWriter profileFile = new BinaryWriter(fileStream);

        // An RGB24 texture the size of the screen is filled from the screen's lower-left corner
        // and encoded as PNG.
        m_screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        Rect screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
        m_screenShot.ReadPixels(screenRect, 0, 0, false);

        byte[] bytes = m_screenShot.EncodeToPNG();
        profileFile.Write(bytes);

        profileFile.Close();
    }

    /// <summary>
    /// Returns true once per checkpoint. The flag set by Initialise or a checkpoint skip is cleared
    /// on the first call after 5 s of m_totalFrameTime, so later calls return false until it is set
    /// again.
    /// </summary>
    public bool GetTakeScreenshot()
    {
        bool takeShot = false;

        if ((m_takeScreenShot) && (m_totalFrameTime > m_takeScreenshotDelay))
        {
            takeShot = true;
            m_takeScreenShot = false;
        }

        return takeShot;
    }

}
