/*
 * Enqueue only adds a message and its duration; Update shows the next one once the current one's
 * time is up, and hides the text when the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows match messages one after another, each for its own duration.
/// </summary>
public class MessageQueue : MonoBehaviour
{
	[SerializeField]
	private Text messageText;

	private Queue<KeyValuePair<string, float>> queue = new Queue<KeyValuePair<string, float>>();
	private float hideTime;

	public void Enqueue(string message, float duration)
	{
		queue.Enqueue(new KeyValuePair<string, float>(message, duration));
	}

	void Update()
	{
		// A message enqueued while another shows waits, e.g. after a 3-second message it appears 3
		// seconds later.
		if (Time.time < hideTime)
		{
			return;
		}
		if (queue.Count > 0)
		{
			KeyValuePair<string, float> message = queue.Dequeue();
			messageText.text = message.Key;
			messageText.gameObject.SetActive(true);
			hideTime = Time.time + message.Value;
		}
		else if (messageText.gameObject.activeSelf)
		{
			messageText.gameObject.SetActive(false);
		}
	}
}
