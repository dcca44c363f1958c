using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helper: a fresh scene on the engine stand-in for each test, with the objects a test needs
/// and a record of the sounds played and the levels loaded.
/// </summary>
public abstract class Scene : IDisposable
{
	protected readonly List<string> Sounds = new List<string>();
	protected readonly List<string> Loads = new List<string>();

	protected Scene()
	{
		Host.Reset();
		AppStore.SetPaid(false);
		Host.SoundPlayed += s => Sounds.Add(s.clip.name.Substring("Audio/".Length));
		Host.LevelLoaded += Loads.Add;
	}

	public void Dispose() { Host.Reset(); AppStore.SetPaid(false); }

	protected static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	protected static T Add<T>(string name, Transform parent = null, float x = 0f, float y = 0f) where T : Component
	{
		return Make(name, parent, x, y).AddComponent<T>();
	}

	protected static Camera MainCamera(float x = 0f, float y = 0f)
	{
		Camera cam = Add<Camera>("Main Camera", null, x, y);
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(x, y, -10f);
		return cam;
	}

	/// <summary>The rider that the cars and obstacles call through DinosaurAnimation._instance.</summary>
	protected static DinosaurAnimation Rider()
	{
		DinosaurAnimation rider = null;
		Host.Build(() =>
		{
			rider = Add<DinosaurAnimation>("Dinosaur");
			rider._SA = rider.gameObject.AddComponent<SkeletonAnimation>();
		});
		return rider;
	}

	/// <summary>Equal within a thousandth, as float sums of the tweens leave them.</summary>
	protected static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
	}

	/// <summary>A touch as the host gives it: the object under it, then the finger message to the car.</summary>
	protected static void Touch(GameObject car, string message, Vector2 screen, GameObject under = null)
	{
		UICamera.currentObject = under ?? Make("Ground");
		car.SendMessage(message, new FingerEvent(screen));
	}
}
