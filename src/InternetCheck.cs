using UnityEngine;

/// <summary>
/// Watches the reachability verifier and tells InternetCheckEventHandler's listeners when the
/// verified connection is found or lost.
/// </summary>
public class InternetCheck : MonoBehaviour
{
    private bool wasVerified;

    void Update()
    {
        bool verified = InternetCheckEventHandler.IsNetVerified();
        if (verified != wasVerified)
        {
            wasVerified = verified;
            InternetCheckEventHandler.Raise(verified, InternetReachabilityVerifier.Instance.status.ToString());
        }
    }
}

/// <summary>
/// Connection events for the screens that need the network; handlers get the verifier's status.
/// </summary>
public static class InternetCheckEventHandler
{
    public delegate void ConnectionEvent(string status);

    public static event ConnectionEvent ConnectionFound;
    public static event ConnectionEvent ConnectionLost;

    public static bool IsNetVerified()
    {
        return InternetReachabilityVerifier.Instance != null &&
            InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;
    }

    public static void Raise(bool found, string status)
    {
        ConnectionEvent handler = found ? ConnectionFound : ConnectionLost;
        if (handler != null)
        {
            handler(status);
        }
    }
}
