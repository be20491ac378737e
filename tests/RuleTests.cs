/*
 * The rules, branches and error paths that the jobs rest on.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests {
	[Fact]
	public void pressedButtonHoldsTheLockAndFiresAfterHalfASecond () {
		// The tap at 240,410 starts the game and the tap at 140,670 comes within the half second
		// that the first press holds the lock, so neither the help sound nor the help window may
		// appear, even once the start has fired.
		Play.menu();
		Host.tap(240, 410);
		Host.tap(140, 670);
		Host.wait(0.4f);
		Assert.DoesNotContain("se_btn_help", Play.said());
		Assert.True(Play.shows("e_title"));
		Host.wait(0.1f);
		Assert.True(Play.shows("e_sgn_ready"));
		Assert.False(Play.shows("e_wnd_help"));
	}

	[Fact]
	public void backKeyQuitsOnlyWhenPressedTwiceWithinHalfASecond () {
		Play.menu();
		// The first back press waits 0.6 s, too long to pair with the second; the third comes 0.4
		// s after the second, so only the third quits.
		Host.back();
		Host.wait(0.6f);
		Host.back();
		Assert.False(Application.isQuit);
		Host.wait(0.4f);
		Host.back();
		Assert.True(Application.isQuit);
	}

	/// <summary>
	/// Reads the shown life count from the drawn digits of i_num_l.
	/// </summary>
	static int life () {
		return Play.number("i_num_l", 11, 30, 300);
	}

	[Fact]
	public void slipsFallsEdgesAndBurntHamsCostWhatTheyShould () {
		Play.menu();
		Host.tap(240, 410);
		// A slip drops the count to 1 and a fall drops it to 0, each with its own ouch sound.
		Play.slip();
		Play.until(() => life() == 1);
		Assert.Contains("play se_ouch0 on track 1", Play.said());
		Play.fall();
		Play.until(() => life() == 0);
		Assert.Contains("play se_ouch1 on track 1", Play.said());
		Play.throwWhen(d => d > 40 && d < 50);
		Play.until(() => Play.number("i_num_l", 11, 30, 0, 300) == 1);
		Assert.Contains("play se_giri on track 1", Play.said());
		Host.wait(1);
		Play.until(() => Play.shows("i_flypan0"));
		Host.wait(14.5f);
		// Only the two se_koge sounds may have been played in the 14.5 s the pan was shown, so no
		// other sound slipped in.
		Assert.Equal(new[] { "se_koge", "se_koge" }, Play.said().Split('\n').Where(l => l.StartsWith("play se_")).Select(l => l.Split(' ')[1]));
		Host.wait(1);
		string said = Play.said();
		Assert.Contains("play se_ash on track 1", said);
		Assert.Contains("vibrate", said);
		Play.until(() => Play.shows("e_sgn_gameover"), 5);
	}

	[Fact]
	public void aResultOfAHundredIsAHighScoreAndBringsAnAd () {
		Play.menu();
		Host.tap(240, 410);
		// 101 just landings give a result of 101, above the hundred the name speaks of.
		for (int i = 0; i < 101; i++) {
			Play.just();
		}
		// Three burnt hams end the game.
		Play.until(() => Play.shows("e_sgn_gameover"), 60);
		Host.wait(2);
		Host.tap(240, 400);
		Host.wait(5.5f);
		Assert.Equal(101, Play.number("i_num_s", 10, 285));
		// The rank image must be cut from source y 0.2.
		Assert.Equal(0.2f, Play.drawn("e_sgn_rank")[0].src.y, 3);
		Assert.Equal(101, p_game.getRecord(p_game.DATA_HISCORE));
		// Called only to drop earlier output, so the later check sees just what the next tap
		// causes.
		Play.said();
		Host.tap(240, 400);
		Host.wait(0.6f);
		Assert.Contains("interstitial ad shown", Play.said());
	}

	[Fact]
	public void hopsAreWeakOrMissedByTheirTiming () {
		Play.hop();
		Play.until(() => Play.sink() < 100);
		// The tap comes once the sink value has dropped below 100 and risen past 120 again.
		Play.until(() => Play.sink() > 120);
		Play.said();
		Host.tap(240, 400);
		Host.wait(0.2f);
		Assert.EndsWith("play se_on on track 2\nplay se_jump on track 1\n", Play.said());
		// A tap on the way down misses the next landing.
		float last = 0;
		Play.until(() => {
			// h is the pan's height over the dead line; the loop stops on the first frame where h
			// grows while still below zero.
			float h = Play.y("i_ham0") - Play.y("i_lin_dead");
			bool down = h > last && h < 0;
			last = h;
			return down;
		});
		Host.tap(240, 400);
		Assert.Contains("play se_btn_cancel on track 2", Play.said());
		Play.until(() => Play.shows("e_sgn_gameover"));
		// No tap at all lets the pan sink to the dead line.
		Play.hop();
		Play.until(() => Play.shows("e_sgn_gameover"));
		string said = Play.said();
		Assert.Contains("play se_gameover on track 1", said);
		Assert.DoesNotContain("se_btn_cancel", said);
	}

	[Fact]
	public void firstLaunchSetsDefaultRecordsAndTheLanguageOfThePhone () {
		Play.menu();
		// Records 0, 1 and 2 default to 1, and records 9 and 8 default to 50.
		Assert.Equal(new[] { 1, 1, 1, 50, 50 }, new[] { 0, 1, 2, 9, 8 }.Select(p_game.getRecord));
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("ja-JP");
		// The old culture is put back in finally, so a failed launch cannot leave ja-JP for later
		// tests.
		try {
			Play.menu();
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal(0, p_game.getRecord(p_game.DATA_LANG));
		Assert.True(Play.shows("j_title"));
	}

	[Fact]
	public void otherScreensFitTheGameAndItsTouches () {
		// 1080x2340 scales by 2.25 and leaves 270 pixels above and below.
		Play.start(true, 1080, 2340);
		Host.wait(2);
		GUI.Draw bg = Play.drawn("i_bg_title")[0];
		Assert.Equal((0f, 270f, 1080f, 1800f), (bg.rect.x, bg.rect.y, bg.rect.width, bg.rect.height));
		Assert.Equal(new[] { 0f, 2070f }, Play.drawn("white").Where(d => d.color.r == 0 && d.rect.height == 270).Select(d => d.rect.y));
		// 455 and 445 are taps in the 480x800 game space, mapped to the screen as 270 + y × 2.25;
		// only the tap at 445 starts the game.
		Host.tap(540, 270 + 455 * 2.25f);
		Host.wait(0.6f);
		Assert.True(Play.shows("e_title"));
		Host.tap(540, 270 + 445 * 2.25f);
		Host.wait(0.6f);
		Assert.True(Play.shows("e_sgn_ready"));
		// 1280x800 keeps the scale and leaves 400 pixels left and right.
		Play.start(true, 1280, 800);
		Host.wait(2);
		Assert.Equal(new[] { 0f, 880f }, Play.drawn("white").Where(d => d.color.r == 0).Select(d => d.rect.x));
		// The 480-wide game sits 400 pixels from the left, so its centre at 240 is tapped at 640.
		Host.tap(400 + 240, 410);
		Host.wait(0.6f);
		Assert.True(Play.shows("e_sgn_ready"));
	}
}
