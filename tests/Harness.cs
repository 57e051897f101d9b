// Test support: a clean engine and app state, a fresh persistent folder and a fresh server
// stand-in for each test, and the app started as Player starts it.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
	public const string RepEmail = "rep@dispenser-maker.example";
	public const string RepPasscode = "246810";

	public static ServiceStandIn Server;
	public static string DataPath;

	// A clean start with the server stand-in reachable, or with nothing listening (offline).
	public static void Reset(bool online = true)
	{
		if (Server != null)
		{
			Server.Stop();
			Server = null;
		}
		int port = FreePort();
		if (online)
		{
			Server = new ServiceStandIn(port);
			Server.Start();
		}
		Environment.SetEnvironmentVariable("UNITY_WWW_SERVER", "http://127.0.0.1:" + port);
		NewInstall();
	}

	// The same server, a fresh phone: engine and app state cleared, an empty persistent folder.
	public static void NewInstall()
	{
		EngineHost.Reset();
		foreach (Type type in new[] { typeof(CacheManager), typeof(InternetReachabilityVerifier) }.Select(t => t.Assembly).SelectMany(a => a.GetTypes()))
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (field.IsLiteral || field.IsInitOnly || type.IsGenericTypeDefinition)
					continue;
				if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) || typeof(Delegate).IsAssignableFrom(field.FieldType)
					|| field.FieldType == typeof(User) || field.Name == "modelManagers")
					field.SetValue(null, null);
				else if (field.Name == "initialized")
					field.SetValue(null, false);
			}
		}
		DataPath = Path.Combine(Path.GetTempPath(), "dispenser-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
	}

	// Starts the app as Player does and runs it until it loads its first level.
	public static string Start()
	{
		SplashScene.Load();
		return SplashScene.Run(3000);
	}

	// Starts the app with a user saved by an earlier log-in; a valid one syncs and goes Home.
	public static string StartAs(string email, string passcode)
	{
		File.WriteAllText(Path.Combine(DataPath, "user.cache"), new User("Riley", "Rep", email, passcode).ToJSON().ToString());
		return Start();
	}

	// A scene object as a level load makes it: inactive until its fields are set.
	public static GameObject SceneObject(string name, Transform parent = null, string tag = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
			go.transform.SetParent(parent);
		if (tag != null)
			go.tag = tag;
		return go;
	}

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}
