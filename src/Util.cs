/*
 * Stateless static helpers: a character-substitution cipher, weighted random selection,
 * transform-hierarchy walks (layer setting, name search, flattening), a signed angle between
 * vectors, time and ordinal formatting, and parsing of HTTP status lines and URL query strings.
 * The only shared state is the compiled regex used for query parsing.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;


public class Util
{
    // rot13(39)
    public static string Rot39(string input)
    {
        // Each character is looked up in the key and replaced by the key character 39 places
        // later, wrapping modulo 78. Since 39 is half of 78, moving an index twice returns it to
        // its start. Characters not in the key pass through unchanged, and null input yields an
        // empty string.
        var key = "QDXkW<_(V?cqK.lJ>-*y&zv9prf8biYCFeMxBm6ZnG3H4OuS1UaI5TwtoA#Rs!,7d2@L^gNhj)EP$0";
        var text = (input ?? string.Empty).ToCharArray();
        for (int i = 0; i < text.Length; i++)
        {
            var pos = key.IndexOf(text[i]);
            text[i] = pos < 0 ? text[i] : key[(pos + 39) % 78];
        }

        return new string(text);
    }

    // get a random choice that's weighted on how likely it is
    // (i.e. higher weight numbers are more likely to be picked)
    public static T WeightedChoice<T>(float[] weights, T[] choices)
    {
        // Makes two passes over weights: the first totals them, the second walks a running total
        // until it reaches the random draw. Example: weights {1, 3} sum to 4. A draw of 0.5
        // returns choices[0]; a draw of 2.0 passes 1 and stops at 4, returning choices[1]. choices
        // is indexed by weight position, so it must be at least as long as weights.
        float sum = 0f;
        foreach (float weight in weights)
        {
            sum += weight;
        }
        float rand = UnityEngine.Random.Range(0f, sum);
        sum = 0f;
        for (int i = 0; i < weights.Length; ++i)
        {
            sum += weights[i];
            if (rand <= sum)
            {
                return choices[i];
            }
        }

        // Reached when no running total reaches the draw, such as with an empty weights array.
        // With all-zero weights the draw is 0, and the first iteration already returns choices[0].
        return choices[0];
    }


    
    // set the layer of an object and all of its children objs
    public static void SetLayerRecursively(GameObject obj, int newLayer)
    {
        // A null object ends the walk quietly. Otherwise this object's layer is set before
        // descending depth-first into each child.
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    //This is necessary because Unity's Angle function 
    //returns only the positive angle between vectors
    public static float AngleSigned(Vector3 v0, Vector3 v1, Vector3 n)
    {
        // Atan2 takes the part of v0×v1 along n and the dot product, giving degrees from -180 to
        // 180. The sign depends on which way v1 lies from v0 around n. Example: v0 = forward, v1 =
        // right, n = up gives a cross product of up and a dot of 0, so atan2(1, 0) = 90.
        return Mathf.Atan2(
            Vector3.Dot(n, Vector3.Cross(v0, v1)),
            Vector3.Dot(v0, v1)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Searches depth-first in child order. It checks the given transform, then each child's name,
    /// and goes through a child's whole subtree before the next sibling. The first match in that
    /// order is returned, or null when nothing matches.
    /// </summary>
    public static Transform FindChildRecursive(Transform transform, string name)
    {
        if (transform.name == name)
        {
            return transform;
        }

        Transform foundChild = null;
        foreach (Transform child in transform)
        {

            if (child.name == name)
            {
                foundChild = child;
                return foundChild;

            }
            else if (child.childCount > 0)
            {
                foundChild = FindChildRecursive(child, name);
                if (foundChild)
                {
                        return foundChild;
                }
            }
        }
        return foundChild;
    }


    /// <summary>
    /// Post-order walk: descendants are added before their parent, so the given transform is the
    /// last entry. Entries are appended to tList, which is never cleared.
    /// </summary>
    public static void GetTransformList(Transform transform, List<Transform> tList)
    {
        foreach (Transform child in transform)
        {
            GetTransformList(child, tList);
        }

        tList.Add(transform);
    }

    public static string TimeToString(float time, bool includeHour = true)
    {

        string result = string.Empty;
        // Zero or negative times always give "0:00", even when the hour format was requested.
        if (time <= 0)
        {
            result = "0:00";
        }
        else if (!includeHour)
        {
            // Minutes are not capped at 60 in this format: 3725 seconds gives "62:05".
            int minutes = Mathf.FloorToInt(time / 60f);
            int seconds = Mathf.FloorToInt(time) % 60;
            result = minutes.ToString() + ":" + seconds.ToString().PadLeft(2, '0');
        }
        else if (includeHour)
        {
            // Example: 3725 seconds gives 1 hour, (3725 % 3600) / 60 = 2 minutes and 5 seconds,
            // formatted "1:02:05". Fractions of a second are dropped by FloorToInt.
            int hours = Mathf.FloorToInt(time / 3600f);
            int minutes = (Mathf.FloorToInt(time) % 3600) / 60;
            int seconds = Mathf.FloorToInt(time) % 60;
            result = hours.ToString() + ":" + minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0');
        }

        return result;
    }

    public static string OrdinalSuffix(int number)
    {
        // The tens remainder catches 11, 12 and 13, which take "th": 112 gives "112th", while 22
        // gives "22nd". A negative number has negative remainders, so it always falls through to
        // "th".
        int ones = number % 10;
        int tens = number % 100;

        if (ones == 1 && tens != 11)
        {
            return string.Format("{0}st", number);
        }

        if (ones == 2 && tens != 12)
        {
            return string.Format("{0}nd", number);
        }

        if (ones == 3 && tens != 13)
        {
            return string.Format("{0}rd", number);
        }

        return string.Format("{0}th", number);
    }

    public static int GetResponseCode(WWW request)
    {
        // Returns 0 whenever the status can't be read, logging an error for missing headers or a
        // missing STATUS entry.
        int httpStatusCode = 0;
        if (request.responseHeaders == null)
        {
            Debug.LogError("no response headers.");
        }
        else
        {
            if (!request.responseHeaders.ContainsKey("STATUS"))
            {
                Debug.LogError("response headers has no STATUS.");
            }
            else
            {
                httpStatusCode = ParseResponseCode(request.responseHeaders["STATUS"]);
            }
        }
        return httpStatusCode;
    }

    private static int ParseResponseCode(string statusLine)
    {
        int httpStatusCode = 0;
        // Expects a status line with at least three space-separated parts and the code second:
        // "HTTP/1.1 404 Not Found" gives 404. A two-part line such as "HTTP/1.1 200" is rejected
        // and returns 0, and a failed TryParse also leaves 0.
        string[] components = statusLine.Split(' ');
        if (components.Length < 3)
        {
            Debug.LogError("invalid response status: " + statusLine);
        }
        else
        {
            if (!int.TryParse(components[1], out httpStatusCode))
            {
                Debug.LogError("invalid response code: " + components[1]);
            }
        }
        return httpStatusCode;
    }

    /// <summary>
    /// Matches a ?, | or &amp; followed by a name of word characters and dots, then '=', then a
    /// value that stops at the next ?, |, ^ or &amp;. Built once and shared by every call.
    /// </summary>
    private static readonly Regex _regex = new Regex(@"[?|&]([\w\.]+)=([^?|^&]+)");

    public static Dictionary<string, string> ParseQueryString(Uri uri)
    {
        // Walks the matches in PathAndQuery: "/p?a=1&b.c=x" yields {a: 1, b.c: x}. Values are
        // taken without URL decoding. An empty value such as "a=" does not match, and a repeated
        // name makes Dictionary.Add throw.
        var match = _regex.Match(uri.PathAndQuery);
        var paramaters = new Dictionary<string, string>();
        while (match.Success)
        {
            paramaters.Add(match.Groups[1].Value, match.Groups[2].Value);
            match = match.NextMatch();
        }
        return paramaters;
    }

}
