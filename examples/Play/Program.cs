// The start. Unity would load the logo scene and run its scripts; here this program does that
// host's part: it builds the Logo, Title and SelectCar scenes (only the objects and fields their
// scripts use), steps the loop, presses a key on the logo, clicks the title's button and presses
// the first car, printing each level load and each sound played, until "E_01" is asked for.
using System;
using UnityEngine;

static class Program
{
	static bool s_Done;

	static void Main()
	{
		Host.LevelLoaded += level =>
		{
			Console.WriteLine($"{Time.time,6:F2}s  load  {level}");
			s_Done = level == "E_01";
		};
		Host.SoundPlayed += source => Console.WriteLine($"{Time.time,6:F2}s  sound {source.clip.name}");
		Host.RegisterScene("Logo", BuildLogo);
		Host.RegisterScene("Title", BuildTitle);
		Host.RegisterScene("SelectCar", BuildSelectCar);

		Application.LoadLevel("Logo");
		Run(3f);
		Input.anyKeyDown = true;
		Run(2f);
		Send("StartButton", "OnClick", null);
		Run(2f);
		Send("Car0", "OnPress", true);
		Run(2f);
		if (!s_Done) throw new Exception("E_01 was not loaded");
	}

	static void Run(float seconds)
	{
		for (float t = 0f; t < seconds && !s_Done; t += Time.deltaTime) Host.Step();
	}

	static void Send(string objectName, string message, object value)
	{
		GameObject go = GameObject.Find(objectName);
		UICamera.currentObject = go;
		go.SendMessage(message, value);
	}

	static void Camera()
	{
		GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0f, 0f, -10f);
	}

	static void BuildLogo()
	{
		Camera();
		GameObject logo = new GameObject("Logo");
		logo.AddComponent<Logo>()._sA = logo.AddComponent<SkeletonAnimation>();
	}

	static void BuildTitle()
	{
		Camera();
		Title title = new GameObject("Title").AddComponent<Title>();
		title.englishTitle = new TitleKind { m_Dinosaur = new GameObject("EnglishDinosaur"), m_Digger = new GameObject("EnglishDigger") };
		title.chineseTitle = new TitleKind { m_Dinosaur = new GameObject("ChineseDinosaur"), m_Digger = new GameObject("ChineseDigger") };
		title.button = new GameObject("StartButton");
		title.button.AddComponent<BoxCollider2D>();
	}

	static void BuildSelectCar()
	{
		Camera();
		SelectCarManage manage = new GameObject("SelectCarManage").AddComponent<SelectCarManage>();
		manage.m_Cars = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			manage.m_Cars[i] = new GameObject("Car" + i);
			manage.m_Cars[i].AddComponent<BoxCollider2D>();
			manage.m_Cars[i].AddComponent<SpriteRenderer>();
		}
		manage.m_Locks = new SpriteRenderer[4];
		for (int i = 0; i < 4; i++) manage.m_Locks[i] = new GameObject("Lock" + i).AddComponent<SpriteRenderer>();
		new GameObject("SelectCarScene").AddComponent<MS_SelectCar>().selectCarManage = manage;
	}
}
