using UnityEngine;

public class Chrono : MonoBehaviour
{
    /// <summary>
    /// Just under one hour (59:59.59), so the minutes field never rolls over into hours.
    /// </summary>
    private const float CHRONO_CLAMP_VALUE = 3599.59f;

    /// <summary>
    /// Static, so all Chrono instances share one time.
    /// </summary>
    private static float m_ElapsedTime = 0;

    private bool m_IsStarted;

    public void StartChrono(bool reset)
    {
        m_IsStarted = true;

        // With reset false, timing resumes from the current value.
        if (reset)
            m_ElapsedTime = 0;
    }

    public void PauseChrono()
    {
        m_IsStarted = false;

    }

    public void StopChrono()
    {
        m_IsStarted = false;

        // Truncates toward zero to hundredths, e.g. 12.349 → 12.34, matching what is displayed.
        m_ElapsedTime = TruncateTo2DigitsMilliseconds(m_ElapsedTime);
    }

    public void ResetChrono()
    {
        m_ElapsedTime = 0;
    }

    void Update()
    {
        if (m_IsStarted)
        {
            // One frame may overshoot the clamp before this pins it.
            if (m_ElapsedTime >= CHRONO_CLAMP_VALUE)
            {
                m_ElapsedTime = CHRONO_CLAMP_VALUE;
            }
            else
            {
                m_ElapsedTime += Time.deltaTime;
            }
        }
    }

    public string GetTimeString()
    {
        return GetTimeString(m_ElapsedTime, true, false);
    }

    public static string GetTimeString(float time, bool showZero, bool showSign)
    {
        // Magnitude only. The sign is added separately, only when showSign is set.
        // Rounded to the nearest millisecond, as the engine's runtime did in FromSeconds, so a
        // stored 15.03 (15.0299997 as a float) shows 15.03.
        System.TimeSpan t = System.TimeSpan.FromMilliseconds(System.Math.Floor(System.Math.Abs(time) * 1000.0 + 0.5));

        if (!showZero && time == 0.0f)
            return string.Empty;

        string sign = string.Empty;
        if (showSign)
        {
            sign = (time < 0) ? "-" : "+";
        }

        System.Text.StringBuilder str = new System.Text.StringBuilder();
        str.AppendFormat(sign);
        str.AppendFormat("{0:D2}:", t.Minutes);
        str.AppendFormat("{0:D2}.", t.Seconds);
        // Hundredths. For example, 83.456 s shows "01:23.45".
        str.AppendFormat("{0:D2}", t.Milliseconds / 10);

        return str.ToString();
    }

    // Truncate to two digits milliseconds only
    public static float TruncateTo2DigitsMilliseconds(float time)
    {
        // keep only two digits of milliseconds, as shown in the UI
        time = (float)(System.Math.Truncate(time * 100.0) / 100.0); ;

        return time;
    }

    public static float GetTime()
    {
        return m_ElapsedTime;
    }

    public static void SetSavedProfileTime(float savedTime)
    {
        m_ElapsedTime = savedTime;
    }
}
