using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the player afresh, with its saved data in a folder of its own.
public abstract class Play : IDisposable
{
	readonly string m_folder = Path.Combine(Path.GetTempPath(), "bubble-tests-" + Guid.NewGuid());

	protected Play()
	{
		Scenes.Register();
		Player.Begin(m_folder);
	}

	public void Dispose()
	{
		if (Directory.Exists(m_folder))
			Directory.Delete(m_folder, true);
	}

	protected static void Run(params string[] commands)
	{
		foreach (string command in commands)
			Program.Run(command);
	}

	protected static void Load(string scene, params string[] commands)
	{
		Player.LoadScene(scene);
		Run(commands);
	}

	protected static GameObject Find(string name) { return Program.Find(name); }
	protected static bool Exists(string name) { return Player.Objects.Any(o => o.name == name); }
	protected static string Text(string name) { return Find(name).GetComponent<TextMesh>().text; }
	protected static string Texture(string name) { return Find(name).renderer.material.mainTexture.name; }
	protected static int Pref(string key) { return PreviewLabs.PlayerPrefs.GetInt(key); }
	protected static T The<T>() where T : Component { return Player.Objects.Select(o => o.GetComponent<T>()).First(c => c != null); }

	// GamePlay on the level of that number, after the field's first lowering; a level of the test's
	// own is written beside the game's levels first.
	protected static GameController Level(int number, string bubbles = null)
	{
		if (bubbles != null)
			File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Pack1", "Level" + number + ".txt"), bubbles);
		PreviewLabs.PlayerPrefs.SetInt("selectedlevel", number);
		Load("GamePlay", "wait 0.5");
		return The<GameController>();
	}

	// The bubble at that place (a fallen one too), or null.
	protected static Bubble At(float x, float y)
	{
		return Player.Objects.Select(o => o.GetComponent<Bubble>()).FirstOrDefault(b => b != null && Mathf.Abs(b.transform.position.x - x) < 0.01f && Mathf.Abs(b.transform.position.y - y) < 0.01f);
	}

	// The bubble waiting at the shooter.
	protected static Bubble Shot() { return At(0, -6); }
}
