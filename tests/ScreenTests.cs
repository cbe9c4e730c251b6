/*
 * Checks the menu, level-selection and leaderboard scenes through the player: each test loads a
 * scene, runs taps, keys, waits or typing, then checks which overlays exist, which scene is
 * loaded, button textures and labels, saved values and the plug-in lines in the player's log.
 * Several tests expect an open overlay or ad to take a tap or key by itself, so the scene beneath
 * does not react to it.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	[Fact]
	public void StartPlaysMusicAndOneInterstitialThatPausesTheMenuThenPlayOpensLevelSelection()
	{
		// The tap at 0.5 s comes while the interstitial pauses the menu, so no loading screen
		// appears; a tap 0.6 s later opens it, and 0.3 s after that LevelSelection is loaded.
		Load("Menu", "wait 0.5", "tap PlayButton");
		Assert.True(The<MenuController>().audio.isPlaying);
		Assert.Single(Player.Log, "TGCustomAds.ShowInterstitial");
		Assert.Contains("HeyzapAds.start YOUR_HEYZAP_PUBLISHER_ID 0", Player.Log);
		Assert.False(Exists("LoadingScreen(Clone)"));
		Run("wait 0.6", "tap PlayButton");
		Assert.True(Exists("LoadingScreen(Clone)"));
		Run("wait 0.3");
		Assert.Equal("LevelSelection", Application.loadedLevelName);
		Assert.Equal(1, Pref("ShowHelp"));
	}

	[Fact]
	public void SoundButtonTogglesTheSettingItsLookAndTheMusic()
	{
		Load("Menu", "wait 1.1", "tap SoundButton");
		Assert.False(SoundManager.IsSoundEnabled());
		Assert.Equal("SoundOff", Texture("SoundButton"));
		Assert.False(The<MenuController>().audio.isPlaying);
		Run("tap SoundButton");
		Assert.True(SoundManager.IsSoundEnabled());
		Assert.Equal("SoundOn", Texture("SoundButton"));
		Assert.True(The<MenuController>().audio.isPlaying);
	}

	[Fact]
	public void HelpPausesTheMenuUntilEscapeOrCloseThenEscapeOpensRating()
	{
		// Escape on the help screen closes only that screen; later Escape and Menu must open
		// exactly one rating screen between them.
		Load("Menu", "wait 1.1", "tap HelpButton", "key Escape");
		Assert.False(Exists("HelpScreen(Clone)"));
		Assert.False(Exists("RatingScreen(Clone)"));
		Run("tap HelpButton", "tap CloseButton", "wait 0.2");
		Assert.False(Exists("HelpScreen(Clone)"));
		Run("key Escape", "key Menu");
		Assert.Single(Player.Objects, o => o.name == "RatingScreen(Clone)");
	}

	[Fact]
	public void ButtonsReachThePlugInTheAdsBarAndTheLeaderboard()
	{
		Load("Menu", "wait 1.1", "tap ShareButton", "tap RateButton", "tap MoreFreeAppsButton");
		Assert.Contains(Player.Log, line => line.StartsWith("Utilities.Share "));
		Assert.Contains("Utilities.GotoRating", Player.Log);
		Assert.Contains("Utilities.ShowMoreApps", Player.Log);
		MenuController menu = The<MenuController>();
		menu.ActivateAdsBar();
		Run("tap AdsBarButton");
		Assert.Contains("TGAdsBarController.TappedOnButton AdsBarButton", Player.Log);
		// Hiding the ads bar moves it to x −100; showing it puts it back at 0.
		menu.ShowAdsBar(false);
		Assert.Equal(-100, menu.m_adsBar.transform.position.x);
		menu.ShowAdsBar(true);
		Assert.Equal(0, menu.m_adsBar.transform.position.x);
		Run("quit");
		Assert.Contains("Utilities.EndSessionLog", Player.Log);
		Run("tap LeaderboardButton");
		Assert.Equal("Leaderboard", Application.loadedLevelName);
		Assert.Equal(0, Pref("ShowReplay"));
	}

	[Fact]
	public void MenuWithoutTheAdsObjectTakesTaps()
	{
		// With no wait and the ads object inactive, the first tap on Play must still start
		// loading.
		Player.LoadScene("Menu");
		GameObject.FindGameObjectWithTag("TGCustomAds").SetActive(false);
		Run("tap PlayButton");
		Assert.True(Exists("LoadingScreen(Clone)"));
	}
}

public class LevelSelectionTests : Play
{
	static string Label(string button) { return Find(button).GetComponent<LevelButton>().GetText(); }

	[Fact]
	public void OpensOnThePageOfTheNextPlayableLevel()
	{
		// With 24 levels done, 25 is the next playable level, so the page of 24 buttons covering
		// 25 to 48 opens with 25 incomplete and 26 locked; the page before shows 24 completed.
		PreviewLabs.PlayerPrefs.SetInt("LevelsCompletedInPack1", 24);
		Load("LevelSelection", "wait 0.1");
		Assert.Equal("(25-48) of 200", Text("LevelsGroupTitle"));
		Assert.Equal("25", Label("Button1"));
		Assert.Equal("incomplete", Texture("Button1"));
		Assert.Equal("locked", Texture("Button2"));
		Run("tap PreviousButton");
		Assert.Equal("(1-24) of 200", Text("LevelsGroupTitle"));
		Assert.Equal("completed", Texture("Button24"));
	}

	[Fact]
	public void NextTurnsPagesUpToTheShortLastPageAndReleasesItsButton()
	{
		Player.LoadScene("LevelSelection");
		// 200 levels at 24 a page give eight full pages and a last page of 193 to 200, reached
		// after eight taps; the ninth tap must keep that page and leave the button unpressed, and
		// Button9 has no level, so it shows ---.
		for (int i = 0; i < 9; i++)
			Run("tap NextButton");
		Assert.Equal("(193-200) of 200", Text("LevelsGroupTitle"));
		Assert.Equal("200", Label("Button8"));
		Assert.Equal("---", Label("Button9"));
		Assert.False(Find("NextButton").GetComponent<ButtonState>().m_bPressed);
		Run("tap PreviousButton");
		Assert.Equal("(169-192) of 200", Text("LevelsGroupTitle"));
	}

	[Fact]
	public void PressShowsOnTheButtonOfTheGroupOnScreen()
	{
		Load("LevelSelection", "tap NextButton");
		GameObject button = Find("Button1");
		// Presses at Button1's screen point on page two; a single frame must mark it pressed.
		Player.Press(Camera.main.WorldToScreenPoint(button.transform.position));
		Player.Step();
		Assert.True(button.GetComponent<ButtonState>().m_bPressed);
	}

	[Fact]
	public void LockedLevelShowsAnOverlayUntilEscapeOrATapAndAnOpenLevelStartsGamePlay()
	{
		// A tap while the locked overlay is up only closes it; the next tap on level 1 starts
		// loading, saves the level and the help flag, and GamePlay follows 0.3 s later.
		Load("LevelSelection", "tap Button2", "key Escape");
		Assert.False(Exists("LockedScreen(Clone)"));
		Assert.Equal("LevelSelection", Application.loadedLevelName);
		Run("tap Button2");
		Assert.True(Exists("LockedScreen(Clone)"));
		Run("tap Button1");
		Assert.False(Exists("LockedScreen(Clone)"));
		Assert.False(Exists("LoadingScreen(Clone)"));
		Run("tap Button1");
		Assert.True(Exists("LoadingScreen(Clone)"));
		Assert.Equal(1, Pref("selectedlevel"));
		Assert.Equal(1, Pref("ShowHelp"));
		Run("wait 0.3");
		Assert.Equal("GamePlay", Application.loadedLevelName);
	}

	[Fact]
	public void BackEscapeAndMenuKeyReturnToMenu()
	{
		foreach (string command in new[] { "tap BackButton", "key Escape", "key Menu" })
		{
			Load("LevelSelection", command);
			Assert.Equal("Menu", Application.loadedLevelName);
		}
	}
}

public class LeaderboardTests : Play
{
	[Fact]
	public void FreshTableShowsTenDefaultRowsOneAtATime()
	{
		Load("Leaderboard", "wait 0.1");
		LeaderboardController board = The<LeaderboardController>();
		// Rows are revealed one at a time: at first only row 0 shows, and after 1.5 s all ten
		// show; with no score to place, no keyboard opens.
		Assert.True(board.m_names[0].renderer.enabled);
		Assert.False(board.m_names[1].renderer.enabled);
		Run("wait 1.5");
		for (int i = 0; i < 10; i++)
		{
			Assert.True(board.m_scores[i].renderer.enabled);
			Assert.Equal("Your Name", board.m_names[i].text);
			Assert.Equal("0", board.m_scores[i].text);
		}
		Assert.Null(Player.Keyboard);
	}

	[Fact]
	public void RankingScoreGoesBelowATieAndItsTypedNameIsSaved()
	{
		// Saved scores 100, 90 … 10 and a new 80: the new score ties P2 and goes below it to row
		// 3, the rows after it move down and P9 drops out, and the pending score is reset to 0;
		// the typed name and 80 are saved in slot 3.
		for (int i = 0; i < 10; i++)
		{
			PreviewLabs.PlayerPrefs.SetString("TGHighScore" + i + "Name", "P" + i);
			PreviewLabs.PlayerPrefs.SetInt("TGHighScore" + i + "Score", 100 - 10 * i);
		}
		PreviewLabs.PlayerPrefs.SetString("CurrentScore", "80");
		Load("Leaderboard", "wait 0.1");
		LeaderboardController board = The<LeaderboardController>();
		Assert.Equal("P2", board.m_names[2].text);
		Assert.Equal("80", board.m_scores[3].text);
		Assert.Equal("P8", board.m_names[9].text);
		Assert.Equal("0", PreviewLabs.PlayerPrefs.GetString("CurrentScore"));
		float alpha = board.m_names[3].renderer.material.color.a;
		Run("type Ann");
		Assert.NotEqual(alpha, board.m_names[3].renderer.material.color.a);
		Assert.Equal("Ann", board.m_names[3].text);
		Assert.Equal("Ann", PreviewLabs.PlayerPrefs.GetString("TGHighScore3Name"));
		Assert.Equal(80, Pref("TGHighScore3Score"));
		Assert.Equal("P8", PreviewLabs.PlayerPrefs.GetString("TGHighScore9Name"));
	}

	[Fact]
	public void ButtonsLeadToMenuAndThePlugInAndContinueShowsEveryRow()
	{
		PreviewLabs.PlayerPrefs.SetInt("TGHighScore0Score", 70);
		Load("Leaderboard", "wait 0.1", "tap ShareButton", "tap RateButton", "tap GlobalScoresButton");
		// With ShowReplay unset, the menu button sits at x 2.5 and replay at x 10; the share text
		// uses the top score, 70.
		Assert.Equal(2.5f, Find("MenuButton").transform.position.x);
		Assert.Contains(Player.Objects, o => o.name == "ReplayButton" && o.transform.position.x == 10);
		Assert.Contains(Player.Log, line => line.StartsWith("Utilities.Share I Scored :70 points"));
		Assert.Contains("Utilities.GotoRating", Player.Log);
		Assert.Contains("Utilities.ShowLeaderBoard 0", Player.Log);
		LeaderboardController board = The<LeaderboardController>();
		// Continue must show the title and every row at once.
		board.ContinueFromPausedState();
		Assert.True(board.m_title.renderer.enabled && board.m_names[9].renderer.enabled);
		Run("tap MenuButton");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void ReplayOpensGamePlay()
	{
		PreviewLabs.PlayerPrefs.SetInt("ShowReplay", 1);
		Load("Leaderboard", "tap ReplayButton");
		Assert.Equal("GamePlay", Application.loadedLevelName);
	}
}
