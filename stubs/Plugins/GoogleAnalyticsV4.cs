// Stands in for the analytics plug-in: events are recorded in memory instead of being sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour {
	// Every event logged, in order.
	public static readonly List<(string category, string action, string label, long value)> loggedEvents =
		new List<(string, string, string, long)>();

	public void LogEvent(string category, string action, string label, long value) {
		loggedEvents.Add((category, action, label, value));
		Debug.Log("Analytics event: " + category + " / " + action + " / " + label + " / " + value);
	}
}
