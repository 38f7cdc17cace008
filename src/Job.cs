using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine that runs on its own runner object, so it keeps going whatever happens to the one
/// that started it, until it ends or Kill stops it before its next step.
/// </summary>
public class Job
{
	class Runner : MonoBehaviour { }

	static Runner runner;

	IEnumerator coroutine;
	bool killed;

	public bool running { get; private set; }

	public Job(IEnumerator coroutine, bool start = true)
	{
		this.coroutine = coroutine;
		if (start)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("Jobs");
				Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
			}
			running = true;
			runner.StartCoroutine(Run());
		}
	}

	public void Kill()
	{
		killed = true;
		running = false;
	}

	IEnumerator Run()
	{
		while (!killed && coroutine.MoveNext())
		{
			yield return coroutine.Current;
		}
		running = false;
	}
}
