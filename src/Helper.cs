/*
 * Shared helpers: quadratic easing curves in (t, d, b, c) form with t clamped to [0, d], a back-out
 * curve that overshoots before settling, the clock format of the HUD and the width a label needs
 * for a text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Helper
{
    /// <summary>
    /// Starts slowly and speeds up: halfway through d it has gone a quarter of c.
    /// </summary>
    public static float EasyIn(float t, float d, float b, float c)
    {
        t = Mathf.Clamp(t, 0f, d) / d;
        return c * t * t + b;
    }

    /// <summary>
    /// Starts fast and slows down: halfway through d it has gone three quarters of c.
    /// </summary>
    public static float EasyOut(float t, float d = 1f, float b = 0f, float c = 1f)
    {
        t = Mathf.Clamp(t, 0f, d) / d;
        return -c * t * (t - 2f) + b;
    }

    public static float EasyInOut(float t, float d, float b, float c)
    {
        t = Mathf.Clamp(t, 0f, d) / (d / 2f);
        if (t < 1f)
        {
            return c / 2f * t * t + b;
        }

        t -= 1f;
        return -c / 2f * (t * (t - 2f) - 1f) + b;
    }

    /// <summary>
    /// Back-out: passes the end value by about 10% at t of 0.6 d and settles on b + c at d.
    /// </summary>
    public static float Outback(float t, float b = 0f, float c = 1f, float d = 1f)
    {
        const float s = 1.70158f;
        t = t / d - 1f;
        return c * (t * t * ((s + 1f) * t + s) + 1f) + b;
    }

    /// <summary>
    /// mm:ss, or hh:mm:ss from one hour: 75 reads 01:15 and 3725 reads 01:02:05.
    /// </summary>
    public static string FormatTime(float seconds)
    {
        var t = TimeSpan.FromSeconds(seconds);
        if (t.TotalMinutes >= 60)
        {
            return string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
        }

        return string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
    }

    /// <summary>
    /// The label's preferred width for the text; the label's own text is put back afterwards.
    /// </summary>
    public static float GetTextWidth(Text label, string text)
    {
        var originalText = label.text;
        label.text = text;
        var width = label.preferredWidth;
        label.text = originalText;
        return width;
    }
}
