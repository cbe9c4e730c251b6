// Stand-in for the native platform plug-in (share sheet, store page, more-apps page, Google+ button,
// game-services leaderboard, session analytics): each request writes one log line with its arguments.
using UnityEngine;

public class Utilities
{
	public static void EnablePlusOneButton(bool bEnable, int x, int y, int width, int height)
	{
		Debug.Log("Utilities.EnablePlusOneButton " + bEnable + " " + x + " " + y + " " + width + " " + height);
	}

	public static void Share(string text)
	{
		Debug.Log("Utilities.Share " + text);
	}

	public static void GotoRating()
	{
		Debug.Log("Utilities.GotoRating");
	}

	public static void ShowMoreApps()
	{
		Debug.Log("Utilities.ShowMoreApps");
	}

	public static void ShowLeaderBoard(int board)
	{
		Debug.Log("Utilities.ShowLeaderBoard " + board);
	}

	public static void EndSessionLog()
	{
		Debug.Log("Utilities.EndSessionLog");
	}
}
