/*
 * Fits the 480 by 800 game screen into the device screen, and turns the device's touches, drawing,
 * sound and vibration into p_game's terms: game coordinates from the top left, A_ anchors, the
 * sound ids of def.SND_LIST.
 */
using UnityEngine;

public class Util {
	// The whole game screen is fitted into the device screen, so the top and bottom rows need no
	// shift.
	public static int FIT_Y = 0;
	public static float screenScale = 1f;
	public static int devOffsetX;	// margins in device pixels
	public static int devOffsetY;

	// Stationary while nothing touches: none of p_game's events asks for it.
	public static TouchPhase touchPhase = TouchPhase.Stationary;
	public static int touchPosX;
	public static int touchPosY;
	public static int touchBgnX;
	public static int touchBgnY;

	static float s_vibTime;
	static System.Random s_random = new System.Random();

	public static void init () {
		screenScale = System.Math.Min((float)Screen.width / p_game.SCR_W, (float)Screen.height / p_game.SCR_H);
		devOffsetX = (int)((Screen.width - p_game.SCR_W * screenScale) / 2);
		devOffsetY = (int)((Screen.height - p_game.SCR_H * screenScale) / 2);
	}

	// Unity's touches start at the bottom left of the device screen.
	public static void updateTouchEvent () {
		if (Input.touchCount == 0) {
			touchPhase = TouchPhase.Stationary;
			return;
		}
		Touch touch = Input.GetTouch(0);
		touchPhase = touch.phase;
		touchPosX = (int)((touch.position.x - devOffsetX) / screenScale);
		touchPosY = (int)((Screen.height - touch.position.y - devOffsetY) / screenScale);
		if (touchPhase == TouchPhase.Began) {
			touchBgnX = touchPosX;
			touchBgnY = touchPosY;
		}
	}

	public static bool isTouchEvent (TouchPhase phase, int x, int y, int w, int h) {
		return touchPhase == phase
			&& x <= touchPosX && touchPosX < x + w
			&& y <= touchPosY && touchPosY < y + h;
	}

	public static Rect getDrawRect (int x, int y, float w, float h, int anchor) {
		float left = x - w / 2;
		if ((anchor & p_game.A_LEFT) != 0) {
			left = x;
		} else if ((anchor & p_game.A_RIGHT) != 0) {
			left = x - w;
		}
		float top = y - h / 2;
		if ((anchor & p_game.A_TOP) != 0) {
			top = y;
		} else if ((anchor & p_game.A_BOTTOM) != 0) {
			top = y - h;
		}
		return new Rect(left * screenScale + devOffsetX, top * screenScale + devOffsetY, w * screenScale, h * screenScale);
	}

	public static void fillRect (Rect rect, Color color) {
		GUI.color = color;
		GUI.DrawTexture(rect, Texture2D.whiteTexture);
		GUI.color = Color.white;
	}

	public static void fillOffScreen () {
		if (devOffsetX > 0) {
			fillRect(new Rect(0, 0, devOffsetX, Screen.height), Color.black);
			fillRect(new Rect(Screen.width - devOffsetX, 0, devOffsetX, Screen.height), Color.black);
		}
		if (devOffsetY > 0) {
			fillRect(new Rect(0, 0, Screen.width, devOffsetY), Color.black);
			fillRect(new Rect(0, Screen.height - devOffsetY, Screen.width, devOffsetY), Color.black);
		}
	}

	public static int rnd (int a) {
		return a <= 0 ? 0 : s_random.Next(a);
	}

	public static int dist (int a, int b) {
		return System.Math.Abs(a - b);
	}

	// Music is on track 0; the effects of channel ch are on track ch + 1.
	public static void playBGM (int sndId, bool isLoop) {
		SoundManager.getInstance().BgmPlay(def.SND_LIST[sndId], isLoop);
	}

	public static void stopBGM () {
		SoundManager.getInstance().BgmStop();
	}

	public static void playSE (int sndId, int ch) {
		if (sndId < 0) {
			return;
		}
		SoundManager.getInstance().SePlay(ch + 1, def.SND_LIST[sndId]);
	}

	public static void setVibrate (float time) {
		s_vibTime = time;
	}

	public static void update_vibrate () {
		if (s_vibTime > 0) {
			Handheld.Vibrate();
			s_vibTime -= Time.deltaTime;
		}
	}
}
