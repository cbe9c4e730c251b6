/*
 * Plays whole games through the player: each test loads GamePlay on a level, often one it writes
 * as a bubble list, sets the waiting shot's colour, runs taps and waits, then checks where bubbles
 * sit, which are dead, which screens exist and what was saved. By the pairs used here, a file
 * bubble at (x, y) is found at world (2x, 1.8y − 0.9): file y 3 gives 4.5, 2.5 gives 3.6, x −1.75
 * gives −3.5.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class GamePlayTests : Play
{
	// The top row of eight bubbles of one colour, in level-file units.
	static string TopRow(int type)
	{
		return string.Concat(Enumerable.Range(0, 8).Select(i => ":Bubble:" + type + "," + (-1.75 + 0.5 * i) + ",3,0"));
	}

	[Fact]
	public void LoadsTheSelectedLevelAndShootsEachColourOnTheField()
	{
		// Forty loads of level 3 must together give shots of colours 0, 1 and 2 and of no other
		// colour.
		int[] shots = Enumerable.Range(0, 40).Select(i => { Level(3); return Shot().m_type; }).Distinct().OrderBy(t => t).ToArray();
		Assert.Equal(new[] { 0, 1, 2 }, shots);
		Assert.Equal("Level: 3", Text("LevelText"));
		Assert.Equal(16, Player.Objects.Count(o => o.tag == "Bubble"));
		Assert.NotNull(At(-3.5f, 4.5f));
		// Reloading under a decimal-comma locale must still place the corner bubble at (−3.5,
		// 4.5).
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = Comma();
		try { Level(3); } finally { CultureInfo.CurrentCulture = culture; }
		Assert.NotNull(At(-3.5f, 4.5f));
	}

	// A device locale that writes 1,5 for one and a half.
	static CultureInfo Comma()
	{
		CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		culture.NumberFormat.NumberDecimalSeparator = ",";
		culture.NumberFormat.NumberGroupSeparator = ".";
		return culture;
	}

	[Fact]
	public void ShotLandsBesideTheBubbleItHitsAPairStaysAndThreeFall()
	{
		// The colour-0 bubble sits at (0, 3.6) under the colour-1 row; the first colour-0 shot
		// lands at (0.5, 2.7) and the pair stays, the second lands at (−0.5, 2.7) and makes three,
		// which all fall while the row stays.
		Level(901, TopRow(1) + ":Bubble:0,0,2.5,0");
		Shot().m_type = 0;
		Run("tap 0 0", "wait 0.5");
		Bubble first = At(0.5f, 2.7f);
		Assert.False(first.m_dead || At(0, 3.6f).m_dead);
		Shot().m_type = 0;
		Run("tap 0 0", "wait 0.5");
		Assert.True(first.m_dead && At(0, 3.6f).m_dead && At(-0.5f, 2.7f).m_dead);
		Assert.False(At(-0.5f, 4.5f).m_dead);
		// Only colour 1 is left on the field, so the next shot has it.
		Assert.Equal(1, Shot().m_type);
	}

	[Fact]
	public void ShotBouncesOffBothWallsOnItsWayToTheField()
	{
		Level(904, TopRow(1));
		Bubble shot = Shot();
		shot.m_type = 0;
		Run("tap -3.5 -3.5", "wait 1");
		Assert.Equal(new Vector3(2, 3.6f, 0), shot.transform.position);
	}

	[Fact]
	public void WhatNoLongerHangsFromTheTopRowFalls()
	{
		// Trace: the colour-0 shot joins (0, 3.6) and (−0.5, 4.5), so three fall; (−1, 3.6) hung
		// only from them and falls too, while (1, 3.6) still hangs from (0.5, 4.5) and stays.
		Level(902, ":Bubble:0,-0.25,3,0:Bubble:1,0.25,3,0:Bubble:2,-0.5,2.5,0:Bubble:0,0,2.5,0:Bubble:2,0.5,2.5,0");
		Shot().m_type = 0;
		Run("tap 0 0", "wait 0.5");
		Assert.True(At(-0.5f, 4.5f).m_dead && At(-1, 3.6f).m_dead);
		Assert.False(At(1, 3.6f).m_dead || At(0.5f, 4.5f).m_dead);
	}

	[Fact]
	public void BombBesideAPlacedBubbleOfAnotherColourBlastsItselfAndItsSixNeighbours()
	{
		// Bomb type 101 at (0, 3.6): its neighbours (−0.5, 4.5) and (1, 3.6) go with it, but
		// (−1.5, 4.5), two steps off, stays.
		Level(10);
		Bubble bomb = At(0, 3.6f);
		Assert.Equal(101, bomb.m_type);
		Shot().m_type = 0;
		Run("tap 0 0", "wait 0.5");
		Assert.True(bomb == null);
		Assert.Null(At(-0.5f, 4.5f));
		Assert.Null(At(1, 3.6f));
		Assert.NotNull(At(-1.5f, 4.5f));
		Assert.Equal(6, Player.Objects.Count(o => o.name == "Sparkle(Clone)"));
	}

	// The shot's flight ends on the frame its last step lands, whichever frame it starts on.
	[Fact]
	public void ShotPastTheTopRowTakesTheNearerFreeCell()
	{
		// Waits of 0, 0.034 and 0.067 s shift the tap by zero, just over one and just over two
		// frames of 1/30 s; the landing cell must not change.
		foreach (string wait in new[] { "wait 0", "wait 0.034", "wait 0.067" })
		{
			// Only the corners at world x ±3.5 are filled; the shot is expected at (−0.5, 4.5),
			// and at (0, 4.5) when the corners are at ±3.
			Level(903, ":Bubble:0,-1.75,3,0:Bubble:0,1.75,3,0");
			Bubble shot = Shot();
			Run(wait, "tap 0 0", "wait 0.5");
			Assert.Equal(new Vector3(-0.5f, 4.5f, 0), shot.transform.position);
		}
		Level(904, ":Bubble:0,-1.5,3,0:Bubble:0,1.5,3,0");
		Bubble second = Shot();
		Run("tap 0 0", "wait 0.5");
		Assert.Equal(new Vector3(0, 4.5f, 0), second.transform.position);
	}

	[Fact]
	public void FieldLowersARowEveryPeriodUntilABubbleAtTheBottomLimitFailsTheLevel()
	{
		Level(1);
		Run("wait 10");
		Assert.NotNull(At(-3, 2.7f));
		Assert.False(Exists("LevelFailedScreen(Clone)"));
		Run("wait 85");
		Assert.True(Find("CryingCharacter").activeSelf);
		Assert.False(Exists("DancingCharacter"));
		Assert.True(Exists("LevelFailedScreen(Clone)"));
	}

	[Fact]
	public void ClearingTheFieldCompletesTheLevelAndRaisesProgressButNeverLowersIt()
	{
		// One tap clears level 1, so progress becomes 1; with progress set to 5, clearing level 1
		// again must keep 5.
		Level(1);
		Run("tap 0 0", "wait 2.5");
		Assert.True(Exists("LevelCompletedScreen(Clone)") && Exists("Farewell(Clone)"));
		Assert.Equal(1, Pref("LevelsCompletedInPack1"));
		Load("LevelSelection", "wait 0.1");
		Assert.Equal("incomplete", Texture("Button2"));
		PreviewLabs.PlayerPrefs.SetInt("LevelsCompletedInPack1", 5);
		Level(1);
		Run("tap 0 0", "wait 2.5");
		Assert.Equal(5, Pref("LevelsCompletedInPack1"));
	}

	[Fact]
	public void EscapeOrMenuKeyOpensTheRatingOverlayAndPausesTheGame()
	{
		Level(1);
		// The tap under the rating overlay must not shoot: the shot still waits at the shooter.
		Run("key Menu", "tap 0 0", "wait 0.5");
		Assert.True(Exists("RatingScreen(Clone)"));
		Assert.NotNull(Shot());
	}

	[Fact]
	public void EditorSnapsADraggedBubbleToItsTileAndWritesTheLevel()
	{
		Load("LevelEditor", "wait 0.1");
		Assert.Equal(450, Player.Objects.Count(o => o.name == "Tile(Clone)"));
		GameObject blue = Find("Bubble2");
		// A drop at (−1.7, 3.1) is written at the tile's place (−1.75, 3); the text must not
		// change under a decimal-comma locale.
		Run("drag Bubble2 -1.7 3.1", "drag Bubble0 -1.5 2.5");
		LevelInfo level = The<GameController>();
		Assert.Equal(":Bubble:2,-1.75,3,0:Bubble:0,-1.5,2.5,0", level.GetAsString());
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = Comma();
		try { Assert.Equal(":Bubble:2,-1.75,3,0:Bubble:0,-1.5,2.5,0", level.GetAsString()); } finally { CultureInfo.CurrentCulture = culture; }
		// Dropping at (3, −5) takes the bubble out of the text.
		Run("drag " + blue.name + " 3 -5");
		Assert.Equal(":Bubble:0,-1.5,2.5,0", level.GetAsString());
	}
}

public class PauseTests : Play
{
	[Fact]
	public void PauseShowsTheSoundSettingTogglesItAndContinueResumes()
	{
		GameController game = Level(1);
		Run("tap PauseButton", "wait 0.1");
		Assert.Equal("SoundOn", Texture("SoundButton"));
		// The tap while paused must not shoot; after Continue a tap does, leaving no bubble at the
		// shooter.
		Run("tap SoundButton", "tap 0 0");
		Assert.False(SoundManager.IsSoundEnabled());
		Assert.Equal("SoundOff", Texture("SoundButton"));
		Assert.False(game.audio.isPlaying);
		Assert.NotNull(Shot());
		Run("tap ContinueButton", "wait 0.2");
		Assert.False(Exists("PauseScreen(Clone)"));
		Run("tap 0 0", "wait 0.5");
		Assert.Null(Shot());
	}

	[Fact]
	public void EscapeClosesThePauseAndMenuLeaves()
	{
		Level(1);
		Run("tap PauseButton", "key Escape");
		Assert.False(Exists("PauseScreen(Clone)"));
		Run("tap PauseButton", "tap MenuButton");
		Assert.Equal("Menu", Application.loadedLevelName);
	}
}

public class LevelResultTests : Play
{
	[Fact]
	public void CompletedScreenShowsTheLevelAndNextPlaysTheNextOne()
	{
		Level(1);
		Run("tap 0 0", "wait 2", "tap ShareButton", "tap RateButton");
		Assert.Equal("Level: 1", Text("LevelText"));
		Assert.Contains(Player.Log, line => line.StartsWith("Utilities.Share "));
		Assert.Contains("Utilities.GotoRating", Player.Log);
		Run("tap NextButton", "wait 0.1");
		Assert.Equal(2, Pref("selectedlevel"));
		Assert.Equal("Level: 2", Text("LevelText"));
	}

	[Fact]
	public void NextPastTheLastLevelGoesToMenuAndSavesNothing()
	{
		Level(1);
		// Next past level 200 loads Menu and leaves the saved 200 as it was.
		PreviewLabs.PlayerPrefs.SetInt("selectedlevel", 200);
		Run("tap 0 0", "wait 2", "tap NextButton");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(200, Pref("selectedlevel"));
	}

	[Fact]
	public void FailedScreenReplaysOnReplayEscapeOrHomeAndMenuLeaves()
	{
		foreach (string command in new[] { "tap ReplayButton", "key Escape", "key Home", "tap MenuButton" })
		{
			// HitIntoBottomEndTrigger(null) fails the level at once; each command must close the
			// failed screen, and only the menu button leaves GamePlay.
			Level(1).HitIntoBottomEndTrigger(null);
			Run("wait 1.1");
			Assert.True(Exists("LevelFailedScreen(Clone)"));
			Run(command);
			Assert.Equal(command == "tap MenuButton" ? "Menu" : "GamePlay", Application.loadedLevelName);
			Assert.False(Exists("LevelFailedScreen(Clone)"));
		}
	}

	[Fact]
	public void InterstitialShowsOnEveryThirdResultScreen()
	{
		bool[] shown = new bool[6];
		for (int visit = 0; visit < 6; visit++)
		{
			int before = Player.Log.Count(line => line == "HZInterstitialAd.show default");
			Level(1).HitIntoBottomEndTrigger(null);
			Run("wait 2.2");
			shown[visit] = Player.Log.Count(line => line == "HZInterstitialAd.show default") > before;
		}
		// The first showing may fall on any of the first three visits; from there it must come
		// back every third visit.
		int first = System.Array.IndexOf(shown, true);
		Assert.InRange(first, 0, 2);
		Assert.Equal(new[] { true, false, false, true }, shown.Skip(first).Take(4));
	}
}
