/*
 * One test for each job of the game, driven by touches, keys and time as a player would.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test begins with Play.start or Play.menu, which reset every static and, by default, delete
/// PlayerPrefs.txt, so no test depends on another's records.
/// </summary>
public class JobTests {
	[Fact]
	public void start () {
		Play.start();
		// 0.4 s is 24 frames of 1/60 s. The logo sound is expected to be still silent then, and to
		// have played 12 frames later.
		Host.wait(0.4f);
		Assert.True(Play.shows("i_bg_logo"));
		string said = Play.said();
		Assert.Contains("banner ad shown", said);
		Assert.DoesNotContain("se_hmlogo", said);
		Host.wait(0.2f);
		Assert.Contains("play se_hmlogo on track 1", Play.said());
		Assert.Contains("DATA_3=1", File.ReadAllText("PlayerPrefs.txt"));
		Host.wait(1.1f);
		Assert.True(Play.shows("i_bg_logo"));
		Host.wait(0.2f);
		Assert.True(Play.shows("e_title"));
	}

	[Fact]
	public void menu () {
		Play.menu();
		string[] buttons = { "e_btn_endless", "e_btn_challenge", "e_btn_hopping", "i_btn_hm", "i_btn_help", "i_btn_eng", "i_btn_vibon", "i_btn_append" };
		Assert.All(buttons, b => Assert.True(Play.shows(b), b));
		// Each glyph's src.x times 11 is taken as its digit, so 50 is read from two draws at src.x
		// about 0.4545 and 0.
		Assert.Equal(50, Play.number("i_num_l", 11, 30));
		string said = Play.said();
		Assert.Contains("play se_titlecall on track 1", said);
		// The title call plays at once, but the title music starts only within the next 2 s.
		Assert.DoesNotContain("bgm_title", said);
		Host.wait(2);
		Assert.Contains("play bgm_title on track 0, looping", Play.said());
	}

	[Fact]
	public void endless () {
		Play.menu();
		Host.tap(240, 410);
		Host.wait(0.6f);
		Assert.True(Play.shows("e_sgn_ready"));
		// A just fit: the pan's predicted centre is within 3 pixels of x 240 on the next frame.
		Play.just();
		Host.wait(2);
		string said = Play.said();
		Assert.Contains("play bgm_endless on track 0, looping", said);
		Assert.Contains("play se_bestjump on track 1", said);
		Assert.Contains("play se_on on track 1", said);
		Assert.Contains("vibrate", said);
		// The row at y 30 holds two numbers, split at x 300: 1 to its left and 2 to its right.
		Assert.Equal(1, Play.number("i_num_l", 11, 30, 0, 300));
		Assert.Equal(2, Play.number("i_num_l", 11, 30, 300));
		// Each fall should lower the right-hand number by one, from 2 to 1 and then to 0. The
		// third fall below leads to game over.
		for (int life = 1; life >= 0; life--) {
			Play.fall();
			Play.until(() => Play.number("i_num_l", 11, 30, 300) == life);
		}
		Play.fall();
		Play.until(() => Play.shows("e_sgn_gameover"));
		Host.wait(2);
		Host.tap(240, 400);
		Host.wait(5.5f);
		Assert.True(Play.shows("e_sgn_result"));
		Assert.Equal(1, Play.number("i_num_s", 10, 285));
		Assert.Equal(1, Play.number("i_num_s", 10, 355));
		// The rank is read from which part of its texture is cut, compared to 3 decimals.
		Assert.Equal(0.9f, Play.drawn("e_sgn_rank")[0].src.y, 3);
		Assert.Equal(50, p_game.getRecord(p_game.DATA_HISCORE));
		Host.tap(240, 400);
		Host.wait(0.6f);
		Assert.True(Play.shows("e_title"));
	}

	static int target () {
		return Play.number("i_num_l", 11, 340);
	}

	[Fact]
	public void challenge () {
		Play.menu();
		Host.tap(240, 310);
		Host.wait(0.6f);
		Assert.True(Play.shows("e_sgn_stageselect"));
		Assert.Equal(5, target());
		// The aim sign's strip has seven glyphs, so src.x times 7 gives 6 and 1 for its two draws.
		Assert.Equal(new[] { 6f, 1f }, Play.drawn("i_sgn_aim").ConvertAll(d => d.src.x * 7));
		// A tap at the left edge moves the target from 5 to 100. A tap at the right edge, after
		// the flick back, returns it to 5.
		Host.tap(40, 400);
		Assert.Equal(100, target());
		// A flick is three frames: Began at the first point, then Moved and Ended at the second.
		Host.flick(100, 600, 300, 600);
		Assert.Equal(95, target());
		Host.flick(300, 600, 100, 600);
		Host.tap(440, 400);
		Assert.Equal(5, target());
		Assert.False(Play.shows("i_sgn_clearmark"));
		Host.tap(240, 660);
		Host.wait(0.6f);
		// A slip breaks the mission of no miss; a ham toasted once keeps the other.
		Play.slip();
		Host.wait(3);
		Play.until(() => Play.shows("i_flypan0"));
		Host.wait(6.2f);
		Play.land();
		for (int i = 0; i < 4; i++) {
			Host.wait(1);
			Play.just();
		}
		Play.until(() => Play.shows("e_sgn_topping"));
		Play.just();
		Host.wait(1);
		Assert.Contains("play jgl_clear on track 1", Play.said());
		Assert.Equal(new[] { 1, 0, 1 }, new[] { 10, 11, 12 }.Select(p_game.getRecord));
		Host.wait(8);
		Host.tap(240, 400);
		Host.wait(0.1f);
		Assert.True(Play.shows("i_sgn_clearmark"));
		// The check mark is drawn at x 250, so adding 20 gives 270.
		Assert.Equal(270, Play.drawn("i_anm_check")[0].rect.x + 20);
		Host.tap(420, 660);
		Host.wait(0.6f);
		Assert.Contains("interstitial ad shown", Play.said());
	}

	[Fact]
	public void hopping () {
		Play.hop();
		for (int i = 0; i < 10 && p_game.getRecord(p_game.DATA_HIHOP) == 50; i++) {
			// Waits up to 30 s for the pan to rise within 100 pixels of the dead line, then for it
			// to sink more than 270 below it, and taps there.
			Play.until(() => Play.sink() < 100, 30);
			Play.until(() => Play.sink() > 270);
			Host.tap(240, 400);
		}
		Assert.True(p_game.getRecord(p_game.DATA_HIHOP) > 50);
		Assert.Contains("play se_topping on track 2", Play.said());
		Play.until(() => Play.shows("e_sgn_gameover"), 30);
		Assert.Contains("play se_gameover on track 1", Play.said());
		Host.wait(2.1f);
		Host.tap(240, 400);
		Host.wait(0.1f);
		Assert.True(Play.shows("e_title"));
		Assert.Contains("interstitial ad shown", Play.said());
		Assert.Contains("DATA_8=" + p_game.getRecord(p_game.DATA_HIHOP), File.ReadAllText("PlayerPrefs.txt"));
	}

	[Fact]
	public void help () {
		Play.menu();
		Host.tap(140, 670);
		Host.wait(1);
		Assert.Contains("play se_btn_help on track 1", Play.said());
		Assert.True(Play.shows("e_wnd_help"));
		Host.tap(240, 400);
		Assert.False(Play.shows("e_wnd_help"));
		Assert.Contains("play se_btn_ok on track 1", Play.said());
	}

	[Fact]
	public void exit () {
		Play.menu();
		Host.tap(430, 670);
		Host.wait(0.8f);
		Assert.True(Play.shows("e_ask_end"));
		Host.tap(340, 450);
		Host.wait(0.6f);
		Assert.False(Play.shows("e_ask_end"));
		Host.tap(430, 670);
		Host.wait(0.8f);
		Host.tap(140, 450);
		Host.wait(0.6f);
		GUI.Draw black = Play.drawn("white")[0];
		// The full-screen draw of the white texture in black, at 480 by 800, should come 0.5 s
		// before the quit.
		Assert.Equal((480f, 800f, 0f, 1f), (black.rect.width, black.rect.height, black.color.r, black.color.a));
		Assert.False(Application.isQuit);
		Host.wait(0.5f);
		Assert.True(Application.isQuit);
		Play.menu();
		Host.back();
		Host.wait(0.4f);
		// The second back press quits within its single frame, with no wait after it.
		Host.back();
		Assert.True(Application.isQuit);
	}

	[Fact]
	public void language () {
		Play.menu();
		Assert.True(Play.shows("i_btn_eng"));
		Host.tap(340, 670);
		Assert.Contains("DATA_1=0", File.ReadAllText("PlayerPrefs.txt"));
		Assert.True(Play.shows("j_title"));
		Assert.True(Play.shows("i_btn_jpn"));
		Host.wait(0.6f);
		Host.tap(340, 670);
		Assert.True(Play.shows("e_title"));
		Assert.Equal(1, p_game.getRecord(p_game.DATA_LANG));
	}

	[Fact]
	public void vibration () {
		Play.menu();
		Host.tap(240, 670);
		Assert.True(Play.shows("i_btn_viboff"));
		Assert.Contains("DATA_2=0", File.ReadAllText("PlayerPrefs.txt"));
		Assert.DoesNotContain("vibrate", Play.said());
		Host.wait(0.6f);
		Host.tap(240, 670);
		Assert.True(Play.shows("i_btn_vibon"));
		Assert.Contains("DATA_2=1", File.ReadAllText("PlayerPrefs.txt"));
		Assert.Contains("vibrate", Play.said());
	}

	[Fact]
	public void moreApps () {
		Play.menu();
		Host.tap(55, 660);
		Assert.Contains("play se_btn_hm on track 1", Play.said());
		Host.wait(0.6f);
		Assert.Contains("open https://play.google.com/store/apps/developer?id=Example+Studio", Play.said());
	}

	[Fact]
	public void ads () {
		Play.menu();
		Assert.Contains("HandleInterstitialLoaded", Play.said());
		// The first menu is launch 1. Launches 2 to 5 restart with the saved records and show no
		// interstitial, and launch 6 shows one.
		for (int launch = 2; launch <= 5; launch++) {
			Play.menu(false);
			Assert.DoesNotContain("interstitial ad shown", Play.said());
		}
		Play.menu(false);
		string said = Play.said();
		// The banner is destroyed on the line just before the interstitial shows.
		Assert.Contains("banner ad removed\ninterstitial ad shown", said);
		// (?s) lets the dot match newlines. After the interstitial, the closed handler must print
		// before the banner loads again.
		Assert.Matches("(?s)HandleInterstitialClosed.*banner ad shown", said.Substring(said.IndexOf("interstitial ad shown")));
	}

	[Fact]
	public void sound () {
		Play.start();
		Play.said();
		SoundManager sound = SoundManager.getInstance();
		sound.Init(null, new[] { "se_jump" }, false);
		sound.Init(null, new[] { "bgm_title" }, true);
		sound.SePlay(2, "se_jump");
		sound.BgmPlay("bgm_title", false);
		sound.StopAll();
		// StopAll is expected to stop tracks 0, 1 and 2 in turn. Track 1 never got a clip, so it
		// prints nothing. A track is the AudioSource's index among the three on the sound object.
		Assert.Equal("play se_jump on track 2\nplay bgm_title on track 0\nstop bgm_title on track 0\nstop nothing on track 1\nstop se_jump on track 2\n", Play.said());
		sound.Remove("se_jump");
		sound.SePlay(1, "se_jump");
		sound.Add("se_jump");
		sound.SePlay(1, "se_jump");
		sound.Init(null, new[] { "se_on" }, false);
		sound.BgmPlay("bgm_title");
		// A removed sound is expected to print an error naming it, and to play again once added
		// back. After Init with only se_on, the music call prints an error without a name.
		Assert.Equal("SePlay Error. AUdioCLip is null :se_jump\nplay se_jump on track 1\nSePlay Error. AudioCLip is null\n", Play.said());
	}

	[Fact]
	public void saveData () {
		Play.menu();
		Host.tap(340, 670);
		Host.wait(0.6f);
		Host.tap(240, 670);
		// The restart keeps PlayerPrefs.txt, so the language and vibration set above are expected
		// to survive it. The count record reads 2 after two launches.
		Play.menu(false);
		Assert.True(Play.shows("j_title"));
		Assert.True(Play.shows("i_btn_viboff"));
		Assert.Equal(2, p_game.getRecord(p_game.DATA_ADDCNT));
	}
}
