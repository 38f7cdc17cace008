/*
 * Keeps a fixed set of teammate rows behind a static instance. Start hides every row, and Populate
 * fills the first rows in order with teammates and hides any rows left over.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeammateList : MonoBehaviour
{

    [SerializeField]
    private TeammateListEntry[] entries;

    private static TeammateList _instance;
    public static TeammateList Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        Debug.Log("Hiding all entries");
        foreach (TeammateListEntry t in entries)
        {
            t.Hide();
        }
    }

    public void Populate(List<NetworkedPlayer> teammates, Color[] iconColors, Color nameColor, Color deadColor)
    {
        for (int i = 0; i < entries.Length; i++)
        {
            if (i >= teammates.Count)
            {
                entries[i].Hide();
            }
            else
            {
                // Teammates beyond the icon colour array get grey; with three colours, the fourth
                // teammate's icon is grey. Teammates beyond the number of rows are not shown at
                // all.
                entries[i].Populate(teammates[i], i >= iconColors.Length ? Color.grey : iconColors[i], nameColor, deadColor);
            }
        }
    }
}
