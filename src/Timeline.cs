/*
 * Stores timestamped values and reads them back at times relative to the network clock,
 * interpolating between neighbours and extrapolating past the ends. Set turns a relative offset
 * into an absolute time wrapped below maxTime, then overwrites an entry within eps, inserts
 * between neighbours or adds at an end, and culls old entries. Get walks adjacent pairs from the
 * newest, comparing their relative times with the query. LockTime freezes the reference time used
 * by every conversion until UnlockTime. Only Vector3 and Quaternion values interpolate.
 */
using UnityEngine;
using System.Collections.Generic;

public class Timeline<T>
{
    private struct TimelineEntry<U>
    {
        public double t; // time of entry
        public U v; // value
    }

    /// <summary>
    /// Set inserts by ascending absolute time, so entries read oldest first and Cull removes from
    /// the front.
    /// </summary>
    private List<TimelineEntry<T>> timeline;

    // photon time mod-ed by max-time, so we treat the timeline as being circular
    // so overflow of time isn't an issue

    private const double maxTime = 4294967.295; // mod-ing time by these to keep it in a small range
    /// <summary>
    /// maxTimeDiff is half of maxTime; RelativeTime treats a gap larger than it as one that has
    /// crossed the wrap point.
    /// </summary>
    private const double maxTimeDiff = 2147483.6475; // if the difference between times is greater than

    /// <summary>
    /// Reaching 50 entries triggers Cull.
    /// </summary>
    private const int maxTimelineSize = 50; // max size of the timeline

    public Timeline()
    {
        timeline = new List<TimelineEntry<T>>();
    }

    public bool IsEmpty()
    {
        if(timeline.Count == 0)
        {
            return true;
        } else
        {
            return false;
        }
    }

    #region Get_Value
    /// <summary>
    /// t is relative to the reference time, so 0 means now and negative values the past. With no
    /// entries the result is default(T), and with one entry that value is returned for any t.
    /// </summary>
    public T Get(double t)
    {

        if (timeline.Count == 0)
        {
            return default(T);
        }
        else if (timeline.Count == 1)
        {
            return timeline[0].v;
        }
        else
        {
            // The first pair from the newest that brackets t is used, and an exact match on either
            // end returns that stored value. Entries at relative -0.2 and 0.0 queried at -0.05
            // interpolate at (−0.05 + 0.2) / 0.2 = 0.75.
            for (int i = timeline.Count - 1; i > 0; i--)
            {
                double t0 = RelativeTime(timeline[i - 1].t);
                double t1 = RelativeTime(timeline[i].t);
                if (t0 < t && t1 > t)
                {
                    return Interp(timeline[i - 1].v, timeline[i].v, (t - t0) / (t1 - t0));
                }
                else if (t0 == t) {
                    return timeline[i - 1].v;
                }
                else if (t1 == t) {
                    return timeline[i].v;
                }
            }

            // When no pair brackets t, a query after the newest entry extends the last two entries
            // forward, and any other query extends the first two backward.
            if (t > RelativeTime(timeline[timeline.Count - 1].t))
            {
                return Extrap(timeline[timeline.Count - 2], timeline[timeline.Count - 1], t);
            }
            else
            {
                return Extrap(timeline[0], timeline[1], t);
            }
        }
    }
    
    /// <summary>
    /// Type checks with boxing casts pick Lerp for Vector3 and Slerp for Quaternion; any other T
    /// logs an error and returns default(T).
    /// </summary>
    private T Interp(T v0, T v1, double t)
    {
        if (typeof(T) == typeof(Vector3))
        {
            return (T)(object)Vector3.Lerp((Vector3)(object)v0, (Vector3)(object)v1, (float)t);
        }
        else if (typeof(T) == typeof(Quaternion))
        {
            return (T)(object)Quaternion.Slerp((Quaternion)(object)v0, (Quaternion)(object)v1, (float)t);
        }
        else
        {
            Debug.LogError("Interpolation not implemented for type " + typeof(T));
            return default(T);
        }
    }

    private T Extrap(TimelineEntry<T> e0, TimelineEntry<T> e1, double t)
    {

        if (typeof(T) == typeof(Vector3))
        {
            // Linear extrapolation along the line through both entries; values 0 and 1 at times 0
            // and 1, queried at 1.5, give 1.5.
            return (T)(object)((Vector3)(object)e0.v + (float)((t - RelativeTime(e0.t)) / (RelativeTime(e1.t) - RelativeTime(e0.t))) * ((Vector3)(object)e1.v - (Vector3)(object)e0.v));
        }
        else if (typeof(T) == typeof(Quaternion))
        {
            // Rotations are not extrapolated; the later entry's value is held.
            return e1.v;   
        }
        else
        {
            Debug.LogError("Extrapolation not implemented for type " + typeof(T));
            return default(T);
        }
    }

    #endregion

    /// <summary>
    /// t is an offset from the reference time and is stored as an absolute, wrapped time.
    /// </summary>
    public void Set(double t, T v)
    {
        TimelineEntry<T> t_new;
        t_new.t = AbsoluteTime(t);
        t_new.v = v;

        if (timeline.Count == 0)
        {
            timeline.Add(t_new);
        }
        else
        {
            // insert the new entry in the right place, or replace an existing entry
            for (int i = timeline.Count - 1; i > 0; i--)
            {
                // A time within eps of a stored entry overwrites that entry instead of adding a
                // near duplicate beside it.
                if (EqualsTime(t_new.t, timeline[i].t))
                {
                    timeline[i] = t_new;
                    Cull();
                    return;

                }
                else if (EqualsTime(t_new.t, timeline[i - 1].t))
                {
                    timeline[i - 1] = t_new;
                    Cull();
                    return;
                }
                else if (t_new.t < timeline[i].t && t_new.t > timeline[i - 1].t)
                {
                    timeline.Insert(i, t_new);
                    Cull();
                    return;
                }
            }

            // If no pair brackets the time, it goes in front of the oldest entry or after the
            // newest.
            if (t_new.t < timeline[0].t)
            {
                timeline.Insert(0, t_new);
            }
            else if (t_new.t > timeline[timeline.Count - 1].t)
            {
                timeline.Add(t_new);
            }
        }

        // if timeline is now too large, remove the earliest 80% of the entries
        Cull();
    }

    private void Cull()
    {
        if (timeline.Count >= maxTimelineSize)
        {
            // Removes 50 * 100 / 125 = 40 entries, so a list that reaches 50 keeps only its newest
            // 10.
            timeline.RemoveRange(0, maxTimelineSize * 100 / 125);
        }
    }

    private bool isTimeLocked = false;
    private double lockedTime = 0;

    /// <summary>
    /// Freezes the reference time at the current network time, so RelativeTime, AbsoluteTime and
    /// ClearFutures all measure from that instant until UnlockTime.
    /// </summary>
    public void LockTime()
    {
        isTimeLocked = true;
        lockedTime = PhotonNetwork.time;
    }
    public void UnlockTime()
    {
        isTimeLocked = false;
    }

    /// <summary>
    /// Returns t minus the reference time. When they differ by more than maxTimeDiff, the larger
    /// one is taken to lie past the wrap and maxTime is subtracted from it: an entry at 10 with the
    /// clock at 4294960 gives 10 − (4294960 − 4294967.295) = 17.295.
    /// </summary>
    public double RelativeTime(double t)
    {
        double _time = (isTimeLocked ? lockedTime : PhotonNetwork.time);

        if (Mathf.Abs((float)(t - _time)) > maxTimeDiff)
        {
            if (t > _time)
            {
                t = t - maxTime;
            }
            else
            {
                _time = _time - maxTime;
            }
        }

        return t - _time;

    }

    // tolerance for matching times (seconds)
    private const double eps = 0.05;
    /// <summary>
    /// Equal only when the difference is strictly less than eps in either direction, so times
    /// exactly 0.05 apart are different.
    /// </summary>
    public bool EqualsTime(double t0, double t1)
    {
        if (t0 - t1 < eps && t0 - t1 > -eps)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds the offset to the reference time and wraps once at maxTime: a reference of 4294967 plus
    /// an offset of 1 gives 0.705.
    /// </summary>
    public double AbsoluteTime(double t)
    {
        double _time = (isTimeLocked ? lockedTime : PhotonNetwork.time) + t;

        if (_time >= maxTime)
        {
            _time -= maxTime;
        }

        return _time;
    }
    public void Clear()
    {
        timeline.Clear();
    }

    // removes the entries that lie after the current time
    public void ClearFutures()
    {
        // Compares stored absolute times with the reference time and stops at the first entry that
        // is not in the future, relying on the ascending order from Set.
        double _time = (isTimeLocked ? lockedTime : PhotonNetwork.time);

        for (int i = timeline.Count - 1; i >= 0; i--)
        {
            if (timeline[i].t > _time)
            {
                timeline.RemoveAt(i);
            }
            else
            {
                return;
            }
        }
    }

    #region Debug Functions

    public void Draw(LineRenderer lr)
    {

    }

    /// <summary>
    /// Logs the newest num entries with times relative to now; num is capped at the number of
    /// entries.
    /// </summary>
    public void PrintLast(int num)
    {
        if (num > timeline.Count)
        {
            num = timeline.Count;
        }

        Debug.Log("///// Last " + num + " known values for timeline:");
        for (int i = timeline.Count - num; i < timeline.Count; i++)
        {
            Debug.Log("\t(" + RelativeTime(timeline[i].t) + ", " + timeline[i].v + ")");
        }
        Debug.Log("\\\\\\\\\\");
    }
    #endregion
}
