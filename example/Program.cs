// The player: registers the scenes, loads Menu (or the scene named as the first argument) and runs
// one command a line from standard input. Saved data lives in the current folder.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.Register();
		Player.Begin(Directory.GetCurrentDirectory());
		Player.LoadScene(args.Length > 0 ? args[0] : "Menu");
		string line;
		while ((line = Console.ReadLine()) != null && Run(line))
		{
		}
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	// Runs one command; false for quit.
	public static bool Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		float x;
		switch (words[0])
		{
		case "tap":
			if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
				Click(Screen(new Vector3(x, Number(words[2]), 0)), null);
			else
				Tap(words[1]);
			break;
		case "drag":
			GameObject dragged = Find(words[1]);
			if (dragged != null)
				Click(Screen(dragged.transform.position), Screen(new Vector3(Number(words[2]), Number(words[3]), 0)));
			break;
		case "key":
			Player.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
			Player.Step();
			break;
		case "wait":
			Wait(Number(words[1]));
			break;
		case "type":
			Player.Type(line.Trim().Substring(4).Trim());
			Player.Step();
			break;
		case "show":
			Console.Write(Show());
			break;
		case "level":
			Console.WriteLine(((LevelInfo)GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>()).GetAsString());
			break;
		case "quit":
			Player.Quit();
			return false;
		default:
			Console.WriteLine("commands: tap NAME | tap X Y | drag NAME X Y | key NAME | wait SECONDS | type TEXT | show | level | quit");
			break;
		}
		return true;
	}

	static Vector3 Screen(Vector3 world)
	{
		return Camera.main.WorldToScreenPoint(world);
	}

	static bool OnScreen(GameObject go)
	{
		Vector3 p = Screen(go.transform.position);
		return p.x >= 0 && p.x <= 480 && p.y >= 0 && p.y <= 800;
	}

	// The on-screen active object of that name nearest the camera.
	public static GameObject Find(string name)
	{
		GameObject found = null;
		foreach (GameObject go in Player.Objects)
			if (go.name == name && OnScreen(go) && (found == null || go.transform.position.z <= found.transform.position.z))
				found = go;
		if (found == null)
			Console.WriteLine("no " + name + " on screen");
		return found;
	}

	public static void Tap(string name)
	{
		GameObject go = Find(name);
		if (go != null)
			Click(Screen(go.transform.position), null);
	}

	// Press, move to the second point if there is one, release: one frame each.
	static void Click(Vector3 from, Vector3? to)
	{
		Player.Press(from);
		Player.Step();
		if (to != null)
		{
			Player.Move(to.Value);
			Player.Step();
		}
		Player.Release(to ?? from);
		Player.Step();
	}

	public static void Wait(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds * 30); i++)
			Player.Step();
	}

	// The scene's name and each active visible object on screen.
	public static string Show()
	{
		StringBuilder text = new StringBuilder("scene " + Application.loadedLevelName + "\n");
		foreach (GameObject go in Player.Objects)
		{
			AudioSource music = go.GetComponent<AudioSource>();
			if (music != null)
				text.Append("music " + (music.isPlaying ? "on" : "off") + "\n");
			Bubble bubble = go.GetComponent<Bubble>();
			// fallen bubbles drop off the screen in the game
			Transform parent = go.transform.parent;
			// a button's labels are shown on the button's line
			if (go.renderer == null || !go.renderer.enabled || !OnScreen(go) || (bubble != null && bubble.m_dead) || (parent != null && parent.GetComponent<ButtonState>() != null))
				continue;
			text.Append(go.name + " " + go.transform.position);
			Transform label = go.transform.FindChild("Label1") != null ? go.transform.FindChild("Label1") : go.transform;
			TextMesh mesh = label.GetComponent<TextMesh>();
			if (mesh != null)
				text.Append(" \"" + mesh.text + "\"");
			if (go.renderer.material.mainTexture != null)
				text.Append(" [" + go.renderer.material.mainTexture.name + "]");
			ButtonState button = go.GetComponent<ButtonState>();
			if (button != null && button.m_bPressed)
				text.Append(" pressed");
			if (bubble != null)
				text.Append(" type " + bubble.m_type);
			text.Append("\n");
		}
		return text.ToString();
	}
}
