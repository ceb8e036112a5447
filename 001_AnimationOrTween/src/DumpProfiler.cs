/*
 * Times named steps and writes them to a CSV file. A ScopedProfiler starts a stopwatch when it is
 * made; when disposed, for example at the end of a using block, it appends its name and whole
 * elapsed milliseconds to the shared static list. DumpProfileFile appends every collected entry to
 * the track's loading-time file under a new header, then clears the list.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

internal class DumpProfiler
{
  public struct ProfileInfo
  {
    public float time;
    public string name;
  }
  public static List<ProfileInfo> m_profileInfo = new List<ProfileInfo>();

  public static void DumpProfileFile()
  {
    // Determine where to write log to....
    string filepath = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
    filepath = filepath.Substring(0, filepath.LastIndexOf('/'));
    if (Application.platform == RuntimePlatform.IPhonePlayer)
    {
      filepath += "/Documents";
    }
    else
    {
      filepath += "/Temp";
    }

    string profilerFilepath = filepath + "/" + GameManager.GetCurrentTrackName() + "ProfileLoadingTime.csv";

    StreamWriter profilerFile = new StreamWriter(profilerFilepath, true);

    string buffer = "OPERATION , DURATION";
    profilerFile.WriteLine(buffer);

    for (int i = 0; i < m_profileInfo.Count; i++)
    {
      buffer = m_profileInfo[i].name + "," + m_profileInfo[i].time;
      profilerFile.WriteLine(buffer);
    }

    profilerFile.Close();

    // Clearing means each dump holds only the entries added since the previous one.
    m_profileInfo.Clear();
  }
}

internal class ScopedProfiler : IDisposable
{
  DumpProfiler.ProfileInfo m_Info;

  System.Diagnostics.Stopwatch m_Watch;

  public ScopedProfiler(string Name)
  {
    m_Watch = new System.Diagnostics.Stopwatch();

    m_Info.name = Name;
    m_Watch.Start();
  }

  public void Dispose()
  {
    m_Watch.Stop();

    // ElapsedMilliseconds is a whole number, so steps under 1 ms record 0.
    m_Info.time = m_Watch.ElapsedMilliseconds;

    DumpProfiler.m_profileInfo.Add(m_Info);

  }
}
