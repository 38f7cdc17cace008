/*
 * Purge destroys the GameObject of every MatchInfoEntry under this object, inactive ones included,
 * except the one referenced by entryProto.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerList : MonoBehaviour
{
	[SerializeField]
	private MatchInfoEntry entryProto;
	[SerializeField]
	private GameObject inviteEntry;

	[SerializeField]
	private bool populateOnEnable;

	private void OnEnable()
	{
		if (populateOnEnable)
		{
			List<ScoreboardEntry> scores = MatchManager.Instance().ScoresList();
			if (scores != null)
			{
			}
		}
	}

	public void Purge()
	{
		foreach (MatchInfoEntry entry in GetComponentsInChildren<MatchInfoEntry>(true))
		{
			if (entry != entryProto)
			{
				GameObject.Destroy(entry.gameObject);
			}
		}
	}
}
