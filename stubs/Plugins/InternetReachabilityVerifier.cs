// Stands in for the connectivity plug-in: checks the network at Start and every few seconds by
// fetching a connectivity URL (the engine's server setting routes it to the server stand-in).
using System.Collections;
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
	}

	void Start() {
		StartCoroutine(Verify());
	}

	IEnumerator Verify() {
		while (true) {
			WWW www = new WWW(kCheckUrl);
			yield return www;
			status = string.IsNullOrEmpty(www.error) ? Status.NetVerified : Status.Error;
			yield return new WaitForSeconds(kCheckInterval);
		}
	}
}
