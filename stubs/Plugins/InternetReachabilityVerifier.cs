// Stands in for the connectivity plug-in: checks the network at Start and every few seconds by
// fetching a connectivity URL (the engine's server setting routes it to the server stand-in).
// "No network" is that URL's host accepting no connection: Offline from the first frame.
using System;
using System.Collections;
using System.Net.Sockets;
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour {
	public enum Status { Offline, PendingVerification, Error, NetVerified }

	public static InternetReachabilityVerifier Instance;

	const string kCheckUrl = "http://connectivity.example/generate_204";
	const float kCheckInterval = 5f;

	// PendingVerification until the first answer; later checks keep the status while they wait.
	public Status status = Status.PendingVerification;

	// Like the plug-in's prefab, it stays for the whole run.
	void Awake() {
		Instance = this;
		DontDestroyOnLoad(gameObject);
		if (!HasNetwork())
			status = Status.Offline;
	}

	void Start() {
		StartCoroutine(Verify());
	}

	IEnumerator Verify() {
		while (true) {
			if (HasNetwork()) {
				WWW www = new WWW(kCheckUrl);
				yield return www;
				status = string.IsNullOrEmpty(www.error) ? Status.NetVerified : Status.Error;
			}
			else
				status = Status.Offline;
			yield return new WaitForSeconds(kCheckInterval);
		}
	}

	// Whether the connectivity URL's host, after the engine's server setting, takes a connection.
	static bool HasNetwork() {
		string server = Environment.GetEnvironmentVariable("UNITY_WWW_SERVER");
		Uri uri = new Uri(string.IsNullOrEmpty(server) ? kCheckUrl : server);
		using (TcpClient client = new TcpClient()) {
			try {
				return client.ConnectAsync(uri.Host, uri.Port).Wait(TimeSpan.FromSeconds(2)) && client.Connected;
			}
			catch (Exception) {
				return false;
			}
		}
	}
}
