/*
 * Runs the whole stacking game from one Unity MonoBehaviour. Awake either shows a logo scene or
 * goes straight to the menu, Update drives update_game for input and state, and OnGUI calls paint
 * once per repaint to draw the current scene with immediate-mode GUI. The static s_scene and
 * s_window values choose which update and paint functions run, and an open window suspends the
 * scene's update. In play, a tap throws the block held by flypan; where it lands against the top
 * of lstTower decides a fit, a miss or, in challenge mode, a clear, and cameraY shifts every draw.
 * Settings, high scores and mission marks persist as PlayerPrefs integers keyed by small record
 * ids, and the nested Blk and Obj classes draw themselves using the shared cameraY.
 */
using UnityEngine;
using System.Collections.Generic;

public class p_game : MonoBehaviour {		

	public const int RECORD_NUM = 100;
	/// <summary>
	/// Record ids, turned into PlayerPrefs keys of the form "DATA_" plus the id by setRecord and
	/// getRecord.
	/// </summary>
	public const int DATA_FASTLOAD	= 0;
	public const int DATA_LANG		= 1;
	public const int DATA_VIB		= 2;
	public const int DATA_ADDCNT	= 3;
	public const int DATA_HIHOP		= 8;
	public const int DATA_HISCORE	= 9;
	public const int DATA_GAME		= 10;
	/// <summary>
	/// Per-level records start here. Level lv uses three ids: DATA_CLEAR + lv*3 for its clear mark
	/// and the next two for its two missions, so lv 19 uses 67, 68 and 69.
	/// </summary>
	public const int DATA_CLEAR		= 10;


	/// <summary>
	/// Background ids for drawBg, which loads the matching image into slot TEX_BG only when the id
	/// changes.
	/// </summary>
	public const int BG_MENU = 0;
	public const int BG_HELP = 1;
	public const int BG_PLAY = 2;

	/// <summary>
	/// Indexes into s_btn; BTN_NUM sizes that array.
	/// </summary>
	public const int BTN_MORE	= 0;
	public const int BTN_HELP	= 1;
	public const int BTN_EXIT	= 2;
	public const int BTN_LANG	= 3;
	public const int BTN_BACK	= 4;
	public const int BTN_START	= 5;
	public const int BTN_SLCTLV	= 6;
	public const int BTN_VIB	= 7;
	public const int BTN_PLAY	= 8;
	public const int BTN_HOPPING	= 9;
	public const int BTN_YES	= 10;
	public const int BTN_NO		= 11;
	public const int BTN_NUM	= 12;


	/// <summary>
	/// Indexes into texImg. Several names share a slot value, so a load into one of them replaces
	/// what another name points at.
	/// </summary>
	public const int TEX_BG 	= 0;
	public const int TEX_MENU 	= 1;
	public const int TEX_TITLE		    = 1;
	public const int TEX_BTN_START		= 2;
	public const int TEX_BTN_ENDAPP		= 3;
	public const int TEX_BTN_MORE		= 4;
	public const int TEX_BTN_BACK		= 5;
	public const int TEX_BTN_LANG_E		= 6;
	public const int TEX_BTN_LANG_J		= 7;
	public const int TEX_WINDOW	= 8;
	public const int TEX_BTN_YES	= 9;
	public const int TEX_BTN_NO		= 10;
	public const int TEX_ASK_ENDAPP	= 11;
	public const int TEX_ASK_ENDPLAY		= 12;
	public const int TEX_BTN_HELP		= 13;
	public const int TEX_BTN_HOPPING	= 14;
	public const int TEX_WND_HELP	= 15;
	public const int TEX_GAME 	= 16;
	public const int TEX_NUM_S	 	= 16;
	public const int TEX_NUM_L	 	= 17;
	/// <summary>
	/// Four consecutive slots, 18 to 21, one per toast level; Blk.draw picks TEX_BLK + level.
	/// </summary>
	public const int TEX_BLK 		= 18;
	public const int TEX_SGN_TOPPING 		= 22;
	public const int TEX_FLYPAN0    = 23;
	public const int TEX_FLYPAN1    = 24;
	public const int TEX_ANM_BLK 		= 25;
	public const int TEX_BG_AMI 		= 26;
	public const int TEX_SGN_READY 	= 27;
	public const int TEX_SGN_START 	= 28;
	public const int TEX_SGN_HEIGHT		= 29;
	public const int TEX_SGN_LIFE		= 30;
	public const int TEX_SGN_GAMEOVER	= 31;
	public const int TEX_ANM_JUST		= 32;
	public const int TEX_ANM_SMOKE		= 33;
	public const int TEX_SGN_MISS	= 34;
	public const int TEX_SGN_JUSTFIT	= 35;
	public const int TEX_BTN_SLCTLV	= 36;
	public const int TEX_CP		= 37;
	public const int TEX_SGN_CLEAR	= 38;
	public const int TEX_TOPPING	= 39;
	public const int TEX_BTN_VIB_OFF= 40;
	public const int TEX_BTN_VIB_ON	= 41;
	public const int TEX_ARROW		= 42;
	public const int TEX_SGN_SS		= 43;
	public const int TEX_SGN_BONUS		= 44;
	public const int TEX_CBOX		= 45;
	public const int TEX_ANM_CHECK		= 46;
	public const int TEX_TARGET		= 47;
	public const int TEX_SGN_AIM	= 48;
	public const int TEX_BTN_PLAY	= 49;
	public const int TEX_SGN_RSLT	= 50;
	public const int TEX_SGN_HGT	= 51;
	public const int TEX_SGN_JUST	= 52;
	public const int TEX_SGN_RANK	= 53;
	public const int TEX_ANM_RANK	= 54;
	public const int TEX_WND_BTM	= 55;
	public const int TEX_SGN_CLEARMARK	= 56;
	public const int TEX_SGN_STARTMARK	= 57;
	public const int TEX_SGN_HISCORE	= 58;
	public const int TEX_SGN_HOPPING	= 59;
	public const int TEX_LIN_HIGH		= 60;
	public const int TEX_LIN_DEAD		= 61;
	/// <summary>
	/// Sixteen slots, 62 to 77, indexed by Obj.m_type; TEXTURE_NUM of 78 is exactly large enough to
	/// hold the last one.
	/// </summary>
	public const int TEX_OBJ		= 62;
	public const int TEXTURE_NUM 	= 78;


	/// <summary>
	/// Logical canvas size. All drawing and touch coordinates use this 480x800 space, and
	/// Util.getDrawRect maps them to the device.
	/// </summary>
	public const int SCR_W		= 480;
	public const int SCR_H		= 800;

	private const string URL_MORE 	= "https://play.google.com/store/apps/developer?id=Example+Studio";

	private const string URL_HM		= "http://studio.example";

	private const int MENUBTN_T 		= 90;
	
	public const int MORE_X 	= 55;
	public const int HELP_X 	= 140;
	public const int START_X 	= 240;
	public const int EXIT_X 	= 430;
	public const int LANG_X 	= 340;
	public const int VIB_X 	= 240;
	
	public const int MORE_Y 	= 660;
	public const int EXIT_Y 	= 670;
	public const int LANG_Y 	= 670;
	public const int VIB_Y 	= 670;
	public const int HELP_Y 	= 670;
	public const int START_Y 	= 410;

	public const int WND_X 	= 240;
	public const int WND_Y 	= 350;
	public const int ASK_X 	= 240;
	public const int ASK_Y 	= 310;
	public const int YES_X 	= 140;
	public const int NO_X 	= 340;
	public const int YESNO_Y 	= 450;
	public const int YESNO_W 	= 100;
	public const int YESNO_H 	= 40;
	public const int WNDTIME_X 	= WND_X + 20;

	public const int BACK_X 	= SCR_W - 20;
	public const int BACK_Y 	= 660;


	/// <summary>
	/// Scene ids are only compared in switch statements. SCENE_APPEND is terminal: once it is set,
	/// changeScene refuses every later change.
	/// </summary>
	public const int SCENE_LOGO		= 0;
	public const int SCENE_MENU 	= 100;
	public const int SCENE_PLAY 	= 510;
	public const int SCENE_SLCTLV	= 520;
	public const int SCENE_RSLT 	= 530;
	public const int SCENE_SHOP 	= 777;
	public const int SCENE_APPEND 	= 999;

	/// <summary>
	/// Window ids stored in s_window, where 0 means no window is open.
	/// </summary>
	public const int WND_ENDAPP 	= 1000;
	public const int WND_ENDPLAY    = 1001;
	public const int WND_HELP 		= 1002;
	
	public const int ENDPLAY_X 		= 360;
	public const int RETRY_X  		= 120;

	public const int RESULT_Y 		= 750;

	private const int BGM_SELECT	= 0;
	private const int BGM_TITLE	 = 1;
	private const int SE_BESTJUMP	= 2;
	private const int SE_BTN_CANCEL	= 3;
	private const int SE_BTN_END	= 4;
	private const int SE_BTN_HELP	= 5;
	private const int SE_BTN_HM	= 6;
	private const int SE_BTN_LANG		= 7;
	private const int SE_BTN_OK		= 8;
	private const int SE_GAMEOVER	= 9;
	private const int SE_GIRI	 	= 10;
	private const int SE_JUSTFIT	= 11;
	private const int SE_JUMP		= 12;
	private const int SE_ON		= 13;
	private const int SE_TITLECALL	= 14;
	private const int SE_READY	 	= 15;
	private const int SE_GO		 	= 16;
	private const int SE_KOGE		= 17;
	private const int SE_ASH		= 18;
	private const int BGM_GAME	 	= 19;
	private const int JGL_CLEAR	= 20;
	private const int JGL_GAMEOVER = 21;
	private const int BGM_ENDLESS	= 22;
	private const int SE_OUCH0	= 23;
	private const int SE_OUCH1	= 24;
	private const int SE_CHECK	= 25;
	private const int SE_TOPPING = 26;
	private const int BGM_HOPPING	=27;

	/// <summary>
	/// Touch kinds that isTouchEvent compares against Util.touchPhase.
	/// </summary>
	public const int TOUCH_TRIGGER	= 1;
	public const int TOUCH_MOVE		= 4;
	public const int TOUCH_END		= 8;
	public const int TOUCH_CANCELLED= 16;

	/// <summary>
	/// Used both as flick directions and as a Blk's facing: Blk.draw takes the second sprite row
	/// for DIR_D and mirrors the sprite for DIR_R.
	/// </summary>
	const int DIR_D	= 0;
	const int DIR_U	= 1;
	const int DIR_L	= 2;
	const int DIR_R	= 3;
	

	/// <summary>
	/// Anchor flags for Util.getDrawRect. A_CENTER is 0, so ORing it in changes nothing; for
	/// example A_LEFT_CENTER equals A_LEFT, which is 2.
	/// </summary>
	public const int A_CENTER	= (0);
	public const int A_LEFT		= (1 << 1);
	public const int A_RIGHT	= (1 << 2);
	public const int A_TOP		= (1 << 3);
	public const int A_BOTTOM	= (1 << 4);
	public const int A_CENTER_CENTER= (A_CENTER);
	public const int A_CENTER_TOP	= (A_CENTER | A_TOP);
	public const int A_CENTER_BOTTOM= (A_CENTER | A_BOTTOM);
	public const int A_LEFT_CENTER	= (A_LEFT  | A_CENTER);
	public const int A_LEFT_TOP		= (A_LEFT  | A_TOP);
	public const int A_LEFT_BOTTOM	= (A_LEFT  | A_BOTTOM);
	public const int A_RIGHT_CENTER = (A_RIGHT | A_CENTER);
	public const int A_RIGHT_TOP	= (A_RIGHT | A_TOP);
	public const int A_RIGHT_BOTTOM = (A_RIGHT | A_BOTTOM);
	public const int A_VCENTER_HCENTER= A_CENTER_CENTER;

	/// <summary>
	/// Chooses the digit strip as TEX_NUM_S + size, so SIZE_S reads slot 16 and SIZE_L reads slot
	/// 17.
	/// </summary>
	const int SIZE_S = 0;
	const int SIZE_L = 1;
	const int SIZE_B = 2;

	/// <summary>
	/// Mission kinds stored in columns 1 and 3 of CLEAR_NUM and switched on by chkMission. The same
	/// value also selects the frame of the 7-frame TEX_SGN_AIM icon.
	/// </summary>
	const int C_TOAST_L0_X = 0;
	const int C_TOAST_L1_X = 1;
	const int C_TOAST_L2_X = 2;
	const int C_TOAST_L3_0 = 3;
	const int C_JUSTFIT_X = 4;
	const int C_STRIPE_X = 5;
	const int C_NOMISS = 6;
	/// <summary>
	/// Equal to the number of rows in CLEAR_NUM; the level selector wraps lv modulo this value.
	/// </summary>
	const int LEVEL_NUM = 20;

	/// <summary>
	/// Size of one cell in the topping sheet; Blk.draw takes column lv % 5 and row lv / 5.
	/// </summary>
	const int TOPPING_W = 116;
	const int TOPPING_H = 100;

	/// <summary>
	/// Built in init_game. changeScene, openWindow and setVibrate all index it, so init_game must
	/// run before any of them.
	/// </summary>
	static private Btn[] s_btn = null;
	/// <summary>
	/// Holds one slot during the logo scene; loadTextures replaces it with an array of TEXTURE_NUM
	/// slots.
	/// </summary>
	static public Texture[] texImg = null;
	/// <summary>
	/// Time of the last lone Escape press on the menu. A second press within 0.5 s quits the app.
	/// </summary>
	static private float s_lastKeyEvent;

	static private int s_bgId;
	static private int s_scene;
	static private int s_window;
	/// <summary>
	/// Sound played when the open animation finishes; openWindow sets it to -1.
	/// </summary>
	static private int s_windowSe;
	/// <summary>
	/// Grows from 0 to 1 at 4 per second, so a window takes 0.25 s to open.
	/// </summary>
	static private float s_windowScale;
	/// <summary>
	/// Seconds since the last scene change or window open. Both reset it, and many timed steps read
	/// it.
	/// </summary>
	static private float s_updateCnt;
	/// <summary>
	/// Pulsing scale between 1.00 and 1.16, used for buttons and signs that throb.
	/// </summary>
	static private float s_updateScale;
	static private float s_playCnt;
	static private int s_playState;

	// Logo
	static private int logoStep;

	// Flash
	static private int s_flashColor;
	/// <summary>
	/// Fades at 2 per second, so a full flash lasts half a second.
	/// </summary>
	static private float s_flashAlpha;

	// Play
	const int PS_READY	= 0;
	/// <summary>
	/// Play states. Their numeric order matters: paint_play treats every state up to PS_THROW as
	/// "block still with the pan" when it chooses the draw order.
	/// </summary>
	const int PS_ADDBLK	= 1;
	const int PS_FREE	= 2;
	const int PS_TIMEOVER = 3;
	const int PS_THROW	= 4;
	const int PS_LANDING = 5;
	const int PS_MISS		= 6;
	const int PS_GAMEOVER = 8;
	const int PS_CLEAR = 9;

	const int MODE_ENDLESS = 0;
	const int MODE_CHALLENGE 	= 1;
	const int MODE_HOPPING = 2;


	const float TIME_VIB = 0.25f;
	const float TIME_START = 1.5f;
	const float TIME_JUST = 0.5f;
	/// <summary>
	/// Toast thresholds in seconds. getToastLv returns 0 below 6 s, 1 from 6 s, 2 from 11 s and 3
	/// from 15 s.
	/// </summary>
	const float TIME_TOAST_L1 = 6f;
	const float TIME_TOAST_L2 = 11f;
	const float TIME_TOAST_L3 = 15f;
	const float TIME_TOPPINGWAIT = 2f;
	const float TIME_CHECK = 1.5f;
	const float TIME_CLEARWAIT = 3f;

	/// <summary>
	/// Speeds are in pixels per second, positive upward, because positions are updated with y -=
	/// jumpPow * dt. A normal throw at 800 against gravity 1000 rises 800²/2000 = 320 px in 0.8 s.
	/// </summary>
	const float JUMP_START = 800f;
	const float JUMP_GRAVITY = 1000f;
	const float JUSTMOVE_SPEED = 100f;
	const float SGNFALL_SPEED = 600f;

	const int HI_NONE = 0;
	const int HI_MISS = -1;
	const int HI_OK = 1;
	const int HI_JUST = 2;

	/// <summary>
	/// In hopping, hopPow = HOP_START + pan depth below HOPMAX_Y. HOP_LANDMAX is the steady sinking
	/// speed while the pan waits for a tap.
	/// </summary>
	const float HOP_START = 600f;
	const float HOP_LANDMAX = -300f;

	/// <summary>
	/// Column of the face in the 5-column TEX_BLK sheet.
	/// </summary>
	const int FACE_NORMAL = 0;
	const int FACE_OUCH = 1;
	const int FACE_SMILE = 2;
	const int FACE_CRY = 3;
	const int FACE_LANDING = 4;

	/// <summary>
	/// Spawn point, ground line and sizes in canvas pixels. Each block in the tower raises the
	/// landing line by BLK_H, 36 px.
	/// </summary>
	const int ADDBLK_X = 240;
	const int ADDBLK_Y = 570;
	const int LANDING_Y = 475;
	const int HOPMAX_Y = 450;
	const int DEAD_Y = 760;
	const int BLK_W = 120;
	const int BLK_H = 36;

	const int OBJ_PLANE_L = 5;
	const int OBJ_PLANE_R = 6;
	const int OBJ_RAINBOW = 7;
	const int OBJ_STAR = 10;

	static int playState;
	static int life;
	static int mode;
	static bool isLast;
	static int lv;
	/// <summary>
	/// One row per level: target height, first mission id, its count, second mission id, its count.
	/// A count of -1 is ignored by missions that need no number and is never drawn. For example,
	/// row 0 asks for 5 blocks, no miss, and one block at toast level 1.
	/// </summary>
	static readonly int[,] CLEAR_NUM = {
		{ 5, 6, -1, 1,  1   },
		{10, 1,  1, 2,  1   },
		{15, 6, -1, 2,  5   },
		{20, 1,  3, 4,  3   },
		{25, 6, -1, 5,  2   },
		{30, 0, 20, 1,  5   },
		{35, 2, 10, 3, -1   },
		{40, 6, -1, 1, 10   },
		{45, 6, -1, 5,  5   },
		{50, 6, -1, 4,  8   },
		{55, 2, 10, 3, -1   },
		{60, 0, 30, 1, 20   },
		{65, 6, -1, 5, 10   },
		{70, 1, 50, 2, 20   },
		{75, 0, 30, 3, -1   },
		{80, 1, 40, 4, 20   },
		{85, 6, -1, 0, 50   },
		{90, 2, 45, 3, -1   },
		{95, 4, 30, 5, 15   },
		{100,6, -1, 0,100   },
	};

	/// <summary>
	/// Counts down the GO sign from TIME_START.
	/// </summary>
	static float startDrawCnt;
	/// <summary>
	/// Counts down from TIME_JUST to -0.3; the range above 0 plays the fit animation and the range
	/// down to -0.3 keeps the sign up.
	/// </summary>
	static float justDrawCnt;
	static float playCnt;
	/// <summary>
	/// Vertical speed of the block in flight; positive moves up the screen.
	/// </summary>
	static float jumpPow;
	static float hopPow;
	/// <summary>
	/// Smallest y, and so the highest point, reached during a hopping run.
	/// </summary>
	static float hopHeight;
	/// <summary>
	/// Hopping tap result: 0 means no tap yet, -1 a miss, 1 a weak hop and 2 a strong hop.
	/// </summary>
	static int hopInput;
	/// <summary>
	/// Canvas y of the record line, derived from DATA_HIHOP by num2hgt.
	/// </summary>
	static int hopHilineY;
	/// <summary>
	/// Centre x of the top of the tower, including its current sway; landings are measured against
	/// it.
	/// </summary>
	static float landingBaseX;
	/// <summary>
	/// Sway offset of the top block, taken off a landing block's x so its stored position excludes
	/// the sway.
	/// </summary>
	static float topBrkOffX;
	/// <summary>
	/// Scroll offset added to every world y at draw time; a larger value shows higher parts of the
	/// tower.
	/// </summary>
	static float cameraY;
	/// <summary>
	/// Value that cameraY moves toward.
	/// </summary>
	static float gotoY;
	static Blk crtBlk;
	static List<Blk> lstTower;
	static List<Obj> lstObj;
	static int objNum;
	static Vector2 flypan;
	/// <summary>
	/// Alpha of the pan image: 1 while a normal block is held, 0 for the topping, and it fades
	/// after a throw.
	/// </summary>
	static float flypanA;
	static float flypanTime;

	/// <summary>
	/// Number of blocks burnt to level 3 in this run, used by the C_TOAST_L3_0 mission.
	/// </summary>
	static int rsltLv3;
	/// <summary>
	/// Reveal step of the result screen, advanced by update_rslt from 0 up to 4.
	/// </summary>
	static int	rsltStp;
	static int rsltHgt;
	static int rsltJst;
	static int rsltRnk;
	static float clearDrawCnt;
	/// <summary>
	/// Per-mission timers for the check-mark animation on the clear screen, starting at TIME_CHECK.
	/// </summary>
	static float[] challengeDrawCnt = new float[2];
	static bool[] isChallengeClear = new bool[2];

	public static Texture gameImg(int texId) {
		return texImg[texId];
	}

	public static float gameUpdateCnt() {
		return s_updateCnt;
	}

	public static float gameDeltaTime() {
		return Time.deltaTime;
	}

	public static void OpenURL() {
		Application.OpenURL(URL_MORE);
	}

	static bool isFastPaint = false;
	static bool isRequestInterstitial = false;
	static bool isJglTicket = false;

	/// <summary>
	/// Debug builds skip the logo and load the game at once. Other builds start the logo scene,
	/// which calls init_game after about 1.8 s.
	/// </summary>
	void Awake () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Util.init ();
		if(Debug.isDebugBuild){
			init_game();
			init_sound ();
		}else{
			init_logo ();
		}
	}

	void Update () {
		// Touch state is refreshed before update_game so the game logic sees this frame's touch.
		Util.updateTouchEvent ();
		update_game ();
		Util.update_vibrate ();

		// Escape on the menu quits only on a second press within 0.5 s of the first. A slower
		// press just records a new time.
		if(s_scene == SCENE_MENU && 
		   Input.GetKeyDown(KeyCode.Escape)){
			if(s_lastKeyEvent!=0 &&
			   s_lastKeyEvent+0.5f>=Time.time){
				Camera.main.backgroundColor = Color.black;
				Application.Quit();
			}else{
				s_lastKeyEvent = Time.time;
			}
		}
	}

	void OnGUI() {
		// OnGUI fires for several event types each frame; drawing only on Repaint paints each
		// frame once. isFastPaint tells update_menu that at least one frame has been shown.
		if (Event.current.type != EventType.Repaint) {
			return;
		}
		
		paint();
		Util.fillOffScreen();
		isFastPaint = true;
	}
	

	
	//--------------------------------------------------
	// ロゴ表示シーン
	//--------------------------------------------------
	static void init_logo() {
		texImg = new Texture[1];
		loadTexture(TEX_BG, "i_bg_logo");

		string[] a = {"se_hmlogo"};
		SoundManager.getInstance().Init(null, a, false);
		logoStep = 0;
		s_updateCnt = 0f;

		// DATA_ADDCNT counts launches. An interstitial is requested when the stored count is a
		// multiple of 5, but not on the very first launch, because DATA_FASTLOAD is still 0 until
		// init_game runs. A stored 5 triggers it and is saved as 6.
		int n = getRecord(DATA_ADDCNT);
		if(n % 5 == 0 && getRecord(DATA_FASTLOAD) != 0){
			isRequestInterstitial = true;
		}
		GoogleAdScript.isRequestBanner = true;
		setRecord (DATA_ADDCNT, n + 1);
		gameSave ();
	}
	
	static void update_logo() {
		// The logo sound plays at 0.5 s, and the game loads at 1.8 s; init_game's changeScene then
		// leaves SCENE_LOGO.
		if (logoStep == 0 && s_updateCnt >= 0.5f) {
			SoundManager.getInstance().SePlay(1,"se_hmlogo");
			logoStep++;
		}
		else if (logoStep == 1 && s_updateCnt >= 1.8f) {
			init_game();
			init_sound();
		}
	}
	
	static void paint_logo() {
		// The fill reaches Util.devOffsetX beyond each side so the area outside the canvas is also
		// white.
		fillRect(-Util.devOffsetX, 0, SCR_W+Util.devOffsetX*2, SCR_H, 0xFFFFFF, 1f);
		drawTexture(TEX_BG, 240, 400, A_CENTER, 1f, 1f);
	}
	
	//--------------------------------------------------
	// init
	//--------------------------------------------------
	static void init_sound() {
		// Replaces the logo's single sound with the full list.
		SoundManager.getInstance().Init(null, def.SND_LIST, false);
	}
	
	/// <summary>
	/// Reloads every text image into its slot. init_game calls it again after LoadData so the
	/// buttons and signs match the current setting.
	/// </summary>
	static void reloadLangTextures () {
		loadTexture(TEX_BTN_YES, "j_btn_yes");
		loadTexture(TEX_BTN_NO, "j_btn_no");
		loadTexture(TEX_ASK_ENDAPP, "j_ask_end");
		loadTexture(TEX_ASK_ENDPLAY, "j_ask_endplay");
		loadTexture(TEX_WND_HELP, "j_wnd_help");
		
		loadTexture(TEX_TITLE, "j_title");
		loadTexture(TEX_BTN_START, "j_btn_endless");
		loadTexture(TEX_SGN_READY,"j_sgn_ready");
		loadTexture(TEX_SGN_START,"j_sgn_go");
		loadTexture(TEX_SGN_GAMEOVER,"j_sgn_gameover");
		loadTexture(TEX_BTN_HOPPING, "j_btn_hopping");

		loadTexture(TEX_BTN_SLCTLV, "j_btn_challenge");
		loadTexture(TEX_SGN_CLEAR,"j_sgn_clear");
		loadTexture(TEX_SGN_SS,"j_sgn_stageselect");
		loadTexture(TEX_SGN_HOPPING,"j_hhm");
		loadTexture(TEX_SGN_RSLT,"j_sgn_result");
		loadTexture(TEX_SGN_HGT,"j_sgn_dan");
		loadTexture(TEX_SGN_JUST,"j_sgn_just");
		loadTexture(TEX_SGN_RANK,"j_sgn_towerrank");
		loadTexture(TEX_ANM_RANK,"j_sgn_rank");
		loadTexture(TEX_SGN_TOPPING,"j_sgn_topping");
		loadTexture(TEX_SGN_BONUS,"j_sgn_bonus");
	}

	static void loadTextures () {
		// Drops the logo's one-slot array, so TEX_BG must be loaded again; drawBg does that
		// because s_bgId is reset to -1.
		texImg = null;
		texImg = new Texture[TEXTURE_NUM];
		loadTexture(TEX_BTN_MORE, "i_btn_hm");
		loadTexture(TEX_BTN_HELP, "i_btn_help");
		loadTexture(TEX_BTN_ENDAPP, "i_btn_append");
		loadTexture(TEX_BTN_BACK, "i_btn_back");
		loadTexture(TEX_BTN_LANG_J, "i_btn_eng");
		loadTexture(TEX_BTN_LANG_E, "i_btn_jpn");
		loadTexture(TEX_WINDOW, "i_wnd");
		loadTexture(TEX_NUM_S, "i_num_s");
		loadTexture(TEX_NUM_L, "i_num_l");
		
		// Fills TEX_BLK to TEX_BLK+3 with one sheet per toast level.
		for (int i = 0; i < 4; i++) {
			loadTexture(TEX_BLK + i, "i_ham"+i);
		}
		loadTexture(TEX_FLYPAN0,"i_flypan0");
		loadTexture(TEX_FLYPAN1,"i_flypan1");
		loadTexture(TEX_ANM_BLK,"i_anm_ham0");
		loadTexture(TEX_BG_AMI,"i_bg_ami");
		loadTexture(TEX_SGN_HEIGHT,"i_sgn_height");
		loadTexture(TEX_SGN_LIFE,"i_sgn_life");
		loadTexture(TEX_ANM_JUST,"i_anm_jsut");
		loadTexture(TEX_ANM_SMOKE,"i_anm_koge");
		loadTexture(TEX_SGN_MISS,"i_sgn_miss");
		loadTexture(TEX_SGN_JUSTFIT,"i_sgn_justfit");
		loadTexture(TEX_CP,"i_cp");
		loadTexture(TEX_TOPPING,"i_toppinng");
		loadTexture(TEX_BTN_VIB_OFF,"i_btn_viboff");
		loadTexture(TEX_BTN_VIB_ON,"i_btn_vibon");
		loadTexture(TEX_ARROW,"i_btn_sel");
		loadTexture(TEX_CBOX,"i_cbox");
		loadTexture(TEX_ANM_CHECK,"i_anm_check");
		loadTexture(TEX_TARGET,"i_target");
		loadTexture(TEX_SGN_AIM,"i_sgn_aim");
		loadTexture(TEX_BTN_PLAY,"i_btn_start");
		loadTexture(TEX_WND_BTM,"i_wnd_btm");
		loadTexture(TEX_SGN_CLEARMARK,"i_sgn_clearmark");
		loadTexture(TEX_SGN_STARTMARK,"i_sgn_startmark");
		loadTexture(TEX_SGN_HISCORE,"i_sgn_hiheight");
		loadTexture(TEX_LIN_HIGH,"i_lin_high");
		loadTexture(TEX_LIN_DEAD,"i_lin_dead");
		loadTexture(TEX_OBJ + 0,"i_ob_a1");
		loadTexture(TEX_OBJ + 1,"i_ob_a2");
		loadTexture(TEX_OBJ + 2,"i_ob_a3");
		loadTexture(TEX_OBJ + 3,"i_ob_a4");
		loadTexture(TEX_OBJ + 4,"i_ob_a5");
		loadTexture(TEX_OBJ + 5,"i_ob_b1");
		loadTexture(TEX_OBJ + 6,"i_ob_b2");
		loadTexture(TEX_OBJ + 7,"i_ob_c1");
		loadTexture(TEX_OBJ + 8,"i_ob_c2");
		loadTexture(TEX_OBJ + 9,"i_ob_c3");
		loadTexture(TEX_OBJ +10,"i_ob_d1");
		loadTexture(TEX_OBJ +11,"i_ob_d2");
		loadTexture(TEX_OBJ +12,"i_ob_d3");
		loadTexture(TEX_OBJ +13,"i_ob_d4");
		loadTexture(TEX_OBJ +14,"i_ob_d5");
		loadTexture(TEX_OBJ +15,"i_ob_d6");

	}
	
	static void init_game () {
		// A first run stores defaults: language 0 for a Japanese system and 1 otherwise, vibration
		// on, and a starting high score of 50.
		if (getRecord (DATA_FASTLOAD) == 0) {
			setRecord(DATA_FASTLOAD, 1);
			if(Application.systemLanguage == SystemLanguage.Japanese){
				setRecord(DATA_LANG, 0);
			}else{
				setRecord(DATA_LANG, 1);
			}
			setRecord(DATA_VIB, 1);
			setRecord(DATA_HISCORE, 50);
			gameSave();
		}

		// The hopping record is seeded on its own so saves that lack it also get the value 50.
		if(getRecord(DATA_HIHOP) == 0){
			setRecord(DATA_HIHOP, 50);
			gameSave();
		}
		
		loadTextures();
		reloadLangTextures();
		
		// BTN_YES and BTN_NO serve every yes/no window; openWindow rewrites BTN_YES's action and
		// parameter for each window.
		s_btn = new Btn[BTN_NUM];
		s_btn[BTN_MORE] =  new Btn(TEX_BTN_MORE,  SE_BTN_HM, MORE_X, MORE_Y+Util.FIT_Y, Btn.BA_WEBTO, 0);
		s_btn[BTN_HELP] =  new Btn(    TEX_BTN_HELP,  SE_BTN_HELP, HELP_X, HELP_Y+Util.FIT_Y, Btn.BA_OPENWINDOW, WND_HELP);
		s_btn[BTN_EXIT] =  new Btn( TEX_BTN_ENDAPP,  SE_BTN_END, EXIT_X, EXIT_Y+Util.FIT_Y, Btn.BA_OPENWINDOW, WND_ENDAPP);
		s_btn[BTN_BACK] =  new Btn( TEX_BTN_BACK,  SE_BTN_CANCEL, BACK_X-40, BACK_Y+Util.FIT_Y, Btn.BA_CHANGESCENE, SCENE_MENU);
		s_btn[BTN_START] =  new Btn( TEX_BTN_START, SE_BTN_OK, START_X, START_Y,   Btn.BA_CHANGESCENE, SCENE_PLAY);
		s_btn[BTN_SLCTLV] =  new Btn( TEX_BTN_SLCTLV, SE_BTN_OK, START_X, ASK_Y,   Btn.BA_CHANGESCENE, SCENE_SLCTLV);
		// BTN_START and BTN_HOPPING both go to SCENE_PLAY, so update_menu sets mode after the
		// press to tell the two apart.
		s_btn[BTN_HOPPING] =  new Btn( TEX_BTN_HOPPING, SE_BTN_OK, START_X, 510,   Btn.BA_CHANGESCENE, SCENE_PLAY);
		s_btn[BTN_PLAY] =  new Btn( TEX_BTN_PLAY, SE_BTN_OK, START_X, BACK_Y+Util.FIT_Y,   Btn.BA_CHANGESCENE, SCENE_PLAY);
		// Switch buttons start from the saved settings.
		s_btn[BTN_LANG] =  new Btn( TEX_BTN_LANG_E, SE_BTN_LANG, LANG_X, LANG_Y+Util.FIT_Y,   Btn.BA_SWITCH, -1);
		s_btn[BTN_LANG].m_isSwitchOn = (getRecord (DATA_LANG) != 0);
		s_btn[BTN_VIB] =  new Btn( TEX_BTN_VIB_OFF, SE_BTN_OK, VIB_X, VIB_Y+Util.FIT_Y,   Btn.BA_SWITCH, -1);
		s_btn[BTN_VIB].m_isSwitchOn = (getRecord (DATA_VIB) != 0);
		s_btn[BTN_YES] =  new Btn( TEX_BTN_YES, SE_BTN_OK, YES_X, YESNO_Y,   Btn.BA_APPEND, SCENE_APPEND);
		s_btn[BTN_NO] =  new Btn( TEX_BTN_NO, SE_BTN_CANCEL, NO_X, YESNO_Y,   Btn.BA_OPENWINDOW, 0);
		
		// Gives each created button its own index; empty slots are skipped.
		for (int i = 0; i < BTN_NUM; i++) {
			if (s_btn[i] != null) {
				s_btn[i].m_btnId = i;
			}
		}
		
		LoadData();
		reloadLangTextures();
		
		// -1 matches no background id, so the next drawBg call always loads an image.
		s_bgId = -1;
		
		changeScene(SCENE_MENU);
	}

	public static void changeScene (int scene) {
		stopBGM ();
		// Once SCENE_APPEND is set, every later call only stops the music.
		if (s_scene == SCENE_APPEND) {
			return;
		}
		s_scene = scene;
		// Closes any window and restarts the scene timer so each scene's timed steps begin at 0;
		// resetting Btn.s_lockBtn frees button input.
		s_window = 0;
		s_updateCnt = 0;
		Btn.s_lockBtn = -1;
		for(int i=0;i<BTN_NUM;i++){
			if(s_btn[i] == null){
				continue;
			}
			s_btn[i].m_scale = 1f;
		}

		// Only the menu and play scenes have an init step; the level select and result scenes use
		// state left by earlier code.
		switch (scene) {
		case SCENE_MENU:
			init_menu();
			break;
		case SCENE_PLAY:
			init_play();
			break;
		}
	}
	
	public static void openWindow (int window) {
		stopBGM ();
		s_window = window;
		s_windowSe = -1;
		s_updateCnt = 0;
		s_windowScale = 0;
		Btn.s_lockBtn = -1;
		for(int i=0;i<BTN_NUM;i++){
			if(s_btn[i] == null){
				continue;
			}
			s_btn[i].m_scale = 1f;
		}
		// For WND_ENDAPP, yes leads to SCENE_APPEND, which quits 0.5 s later. For WND_ENDPLAY, yes
		// returns to the menu. BTN_NO opens window 0, which closes the window.
		switch (window) {
		case WND_ENDAPP:
			s_btn[BTN_YES].m_action = Btn.BA_APPEND;
			s_btn[BTN_YES].m_prm = SCENE_APPEND;
			break;
		case WND_ENDPLAY:
			s_btn[BTN_YES].m_action = Btn.BA_CHANGESCENE;
			s_btn[BTN_YES].m_prm = SCENE_MENU;
			break;
		case WND_HELP:
			break;
		}
	}
	
	static void LoadData () {
	}
	
	static void init_menu(){
		// Arms the title call so it plays once after the menu's first paint.
		isJglTicket = true;
	}

	static void update_menu() {
		// A pending interstitial uses up the whole frame, so no button reacts on that frame.
		if (isRequestInterstitial) {
			isRequestInterstitial = false;
			GoogleAdScript.isShowInterstitial = true;
			return;
		}
		
		// Sound waits for the first paint. The title call plays first; after 2 s playBGM starts
		// the title music, and its own check keeps it from restarting every frame.
		if (isFastPaint) {
			if(isJglTicket){
				playSE(SE_TITLECALL);
				isJglTicket = false;
			}else if (s_updateCnt > 2f) {
				playBGM(BGM_TITLE, true);
			}
		}
		
		if (s_btn[BTN_START].update ()) {
			mode = MODE_ENDLESS;
		}
		s_btn[BTN_SLCTLV].update ();
		if (s_btn[BTN_HOPPING].update ()) {
			mode = MODE_HOPPING;
		}

		s_btn[BTN_MORE].update ();
		s_btn[BTN_HELP].update ();
		s_btn[BTN_EXIT].update ();
		if (s_btn[BTN_LANG].update ()) {
			// Toggles between 0 and 1: 0 + 1 mod 2 gives 1, and 1 + 1 mod 2 gives 0.
			int n = (getRecord (DATA_LANG) + 1) % 2;
			setRecord (DATA_LANG, n);
			gameSave();
			reloadLangTextures ();
		}
		if (s_btn[BTN_VIB].update ()) {
			int n = (getRecord (DATA_VIB) + 1) % 2;
			setRecord (DATA_VIB, n);
			gameSave();
			// setVibrate only vibrates when the switch is on, so only switching it on gives a
			// buzz.
			setVibrate(TIME_VIB);
		}
	}

	static void paint_menu() {
		drawBg(BG_MENU);

		int lx = 60;
		// Uses the same top-left layout as the in-play height display.
		int ly = 50-Util.FIT_Y;
		drawTexture(TEX_SGN_HISCORE,lx,ly,A_CENTER,1f,1f);
		int hi = getRecord(DATA_HISCORE);
		drawNumberLeft(hi,SIZE_L,lx+30,ly,1f);

		drawTexture(TEX_TITLE, SCR_W/2, 180, A_CENTER, 1f, 1f);

		drawTexture(TEX_CP, SCR_W/2, 580, A_CENTER, 1f, 1f);
			
		s_btn[BTN_START].draw ();	
		s_btn[BTN_SLCTLV].draw ();	
		s_btn[BTN_HOPPING].draw ();	
		s_btn[BTN_MORE].draw ();	
		s_btn[BTN_HELP].draw ();	
		s_btn[BTN_LANG].draw ();	
		s_btn[BTN_VIB].draw ();	
		s_btn[BTN_EXIT].draw ();	
	}
	

	static void update_game () {
		if (s_window != 0) {
			// While a window is open, it first grows; only when it reaches full size does its
			// sound play and its buttons take input.
			if (s_windowScale < 1) {
				s_windowScale += Time.deltaTime * 4;
				if (s_windowScale >= 1) {
					s_windowScale = 1;
					playSE(s_windowSe);
				}
			} else {
				if(s_window == WND_HELP){
					// The help window closes on a tap anywhere on the canvas.
					if(isTouchEventCenter(TOUCH_TRIGGER, SCR_W/2, SCR_H/2, SCR_W, SCR_H)){
						s_window = 0;
						playSE(SE_BTN_OK);
					}
				}else{
					s_btn[BTN_YES].update ();
					if (s_btn[BTN_NO].update ()) {
					}
				}
			}
			// The early return freezes the scene's update while a window is shown, but s_updateCnt
			// keeps counting.
			s_updateCnt += Time.deltaTime;
			return; // Window表示中
		}
		switch (s_scene) {
		case SCENE_LOGO:
			update_logo();
			break;
		case SCENE_MENU:
			update_menu();
			break;
		case SCENE_PLAY:
			if(mode == MODE_HOPPING){
				update_hopping();
			}else{
				update_play();
			}
			break;
		case SCENE_SLCTLV:
			update_slctLv();
			break;
		case SCENE_RSLT:
			update_rslt();
			break;
        case SCENE_APPEND:
            // The quit waits 0.5 s so paint can show the black screen first.
            if (s_updateCnt > 0.5f)
            {
                Application.Quit();
            }
            break;
		}
		s_updateCnt += Time.deltaTime;
		// Oscillates between 1.00 and 1.16 with a period of 2π/5, about 1.26 s.
		s_updateScale = 1.08f + 0.08f * Mathf.Sin(s_updateCnt*5);

		if(s_flashAlpha > 0){
			s_flashAlpha -= Time.deltaTime * 2;
		}
	}
	
	static void drawBg (int bgId) {
		// Reloads only when the id changes, unloading the old image first.
		if (s_bgId != bgId) {
			deleteTextures(TEX_BG);
			switch (bgId) {
			case BG_MENU: loadTexture(TEX_BG, "i_bg_title"); break;
			case BG_HELP: loadTexture(TEX_BG, "j_help"); break;
			case BG_PLAY: loadTexture(TEX_BG, "i_bg0"); break;
			}
			s_bgId = bgId;
		}
		if(bgId == BG_PLAY){
			// The play background is bottom-anchored at SCR_H + cameraY, so it slides down as the
			// camera rises.
			drawTexture(TEX_BG, SCR_W/2, (int)cameraY+SCR_H, A_CENTER_BOTTOM,1f,1f);
		}else{
			drawTexture(TEX_BG, SCR_W/2, SCR_H/2, A_VCENTER_HCENTER,1f,1f);
		}
	}

	
	static void drawWindow () {
		if (s_window == 0) { 
			return;
		}
		// Dims the scene to 30 % brightness, then draws the window frame at the current open
		// scale.
		fillRect(0, 0, SCR_W, SCR_H, 0x000000, 0.7f);
		int texId = s_window == WND_HELP ? TEX_WND_HELP : TEX_WINDOW;
		drawTexture(texId, SCR_W /2, WND_Y, A_VCENTER_HCENTER, s_windowScale, 1f);
		// The question text and buttons appear only after the window is fully open.
		if (s_windowScale < 1) {
			return;
		}

		if (s_window == WND_ENDAPP ) {
			drawTexture(TEX_ASK_ENDAPP, SCR_W /2, ASK_Y, A_VCENTER_HCENTER,1f,1f);
		} else if (s_window == WND_ENDPLAY ) {
			drawTexture(TEX_ASK_ENDPLAY, SCR_W /2, ASK_Y, A_VCENTER_HCENTER,1f,1f);
		}
		if(s_window != WND_HELP){
			s_btn[BTN_YES].draw ();
			s_btn[BTN_NO].draw ();
    	}
	}

	static void paint () {
		switch (s_scene) {
		case SCENE_LOGO:
			paint_logo();
			break;
		case SCENE_MENU:
			paint_menu();
			break;
		case SCENE_PLAY:
			paint_play();
			break;
		case SCENE_SLCTLV:
			paint_slctLv();
			break;
		case SCENE_RSLT:
			paint_rslt();
			break;
		case SCENE_APPEND:
			fillRect(0, 0, SCR_W, SCR_H, 0x000000, 1f);
			break;
		}
		// The window and the flash are drawn after the scene so they cover it.
		drawWindow ();
		
		if(s_flashAlpha > 0){
			fillRect(-Util.devOffsetX,-Util.devOffsetY, SCR_W+Util.devOffsetX*2,SCR_H+Util.devOffsetY*2, s_flashColor, s_flashAlpha);
		}
	}
	
	static private void resumeGame () {
		// Forces drawBg to reload its image on the next paint.
		s_bgId = -1;
	}

	private static void setRecord(int rid, int val){
	   	string key = "DATA_" + rid;
	   	// Writes only to memory; gameSave must follow for the value to reach storage.
	   	PlayerPrefs.SetInt(key, val);
	}

	public static int getRecord (int rid) {

	   	string key = "DATA_" + rid;
	   	// A missing key is written as 0 and 0 is returned, so a record that was never set reads as
	   	// 0.
	   	if(!PlayerPrefs.HasKey(key)){
			PlayerPrefs.SetInt(key,0);
			return 0;
		}

		return PlayerPrefs.GetInt(key);
	}

	private static void gameSave()
	{
		PlayerPrefs.Save();
	}

	private static void gameLoad()
	{
	}

	private static int rnd(int a) {
		return Util.rnd(a);
	}

	/// <summary>
	/// Steps a toward b by n without passing b. For a=10, b=14, n=3 it returns 13, then 14 on the
	/// next call. When a equals b it returns b.
	/// </summary>
	private static int moveAtoBspdN(int a,int b,int n){
		int buf;
		if(a < b){
			buf = a+n;
			if(buf>b) buf = b;
		}else{
			buf = a-n;
			if(buf<b) buf = b;
		}
		return buf;
	}
	private static float moveAtoBspdN(float a,float b,float n){
		float buf;
		if(a < b){
			buf = a+n;
			if(buf>b) buf = b;
		}else{
			buf = a-n;
			if(buf<b) buf = b;
		}
		return buf;
	}

	private static void loadTexture (int tid, string filename) {
		TextureLoader.Create(tid, filename);
	}
	
	/// <summary>
	/// Clears one slot and asks Unity to unload assets that are no longer referenced.
	/// </summary>
	public static void deleteTextures (int tid) {
		texImg[tid] = null;
		Resources.UnloadUnusedAssets();
	}
	
	
	static int lastPlayBgm = -1;
	private static void playBGM (int sndId, bool isLoop) {
		// Does nothing while a window is open or when the same id is already playing. stopBGM
		// clears lastPlayBgm, so a per-frame playBGM call starts music again after a scene change.
		if (s_window == 0 && lastPlayBgm != sndId) {
			lastPlayBgm = sndId;
			Util.playBGM (sndId, isLoop);
		}
	}
	
	private static void stopSE () {
		// Channel 0 is used by playSE and channel 1 by playJGL.
		SoundManager.getInstance().SeStop(0);
		SoundManager.getInstance().SeStop(1);
	}
	
	private static void stopBGM () {
		lastPlayBgm = -1;
		Util.stopBGM ();
	}

	static public void playSE (int sndId) {
		Util.playSE (sndId, 0);
	}

	static private void playJGL (int sndId) {
		Util.playSE (sndId, 1);
	}
	
	public static void setVibrate (float time) {
		if (s_btn[BTN_VIB].m_isSwitchOn) {
			Util.setVibrate (time);
		}
	}

	// タッチイベント
	private static bool isTouchEvent (int eventType) {
		// Compares the kind with the phase of Util's current touch and ignores position.
		TouchPhase phase = Util.touchPhase;
		if ((eventType == TOUCH_TRIGGER && phase == TouchPhase.Began)
		 || (eventType == TOUCH_MOVE && phase == TouchPhase.Moved)
		 || (eventType == TOUCH_END && phase == TouchPhase.Ended)
		 || (eventType == TOUCH_CANCELLED && phase == TouchPhase.Canceled)) {
			return true;
		}
		return false;
	}

	private static bool isFlickEvent (int dir, int minDist) {
		// A flick is judged on release from the offset between start and end. y grows downward, so
		// DIR_U needs a negative py. For a start at (100,400), an end at (150,405) and DIR_R with
		// minDist 30, px is 50 and the result is true.
		if (!isTouchEvent (TOUCH_END)) {
			return false;
		}
		
		int px = Util.touchPosX - Util.touchBgnX;
		int py = Util.touchPosY - Util.touchBgnY;
		switch (dir) {
		case DIR_D: 
			if (py > minDist) {
				return true;
			}
			break;
		case DIR_U:
			if (-py > minDist) {
				return true;
			}
			break;
		case DIR_L:
			if (-px > minDist) {
				return true;
			}
			break;
		case DIR_R:
			if (px > minDist) {
				return true;
			}
			break;
		}
		return false;
	}

	private static int moveTouchEventDir (int minDist) {
		int px = Util.touchPosX - Util.touchBgnX;
		int py = Util.touchPosY - Util.touchBgnY;
		int dir = -1;
		// Picks the dominant axis once either offset reaches minDist, and a tie counts as
		// horizontal. For px=-20, py=40 and minDist 30, |py| is larger and py is positive, so the
		// result is DIR_D.
		if ((Mathf.Abs(px) < minDist) && (Mathf.Abs(py) < minDist)) {
			dir = -1;
		}
		else if (Mathf.Abs(px) < Mathf.Abs(py)) {
			if (py < 0) {
				dir = DIR_U;
			} else {
				dir = DIR_D;
			}
		} else {
			if (px < 0) {
				dir = DIR_L;
			} else {
				dir = DIR_R;
			}
		}
		return dir;
	}

	private static int getTouchEventPosX () {
		return Util.touchPosX;
	}
	
	private static int getTouchEventPosY () {
		return Util.touchPosY;
	}

	private static bool isTouchEvent (int eventType, int x, int y, int w, int h) {
		TouchPhase tphase = TouchPhase.Canceled;
		// Only TOUCH_TRIGGER and TOUCH_MOVE map to their own phases; every other kind falls back
		// to TouchPhase.Canceled.
		switch(eventType){
		case TOUCH_TRIGGER:	tphase = TouchPhase.Began;		break;
		case TOUCH_MOVE:	tphase = TouchPhase.Moved;	break;
		}
		return Util.isTouchEvent (tphase, x, y, w, h);
	}
	
	public static bool isTouchEventCenter (int eventType, int x, int y, int w, int h) {
		// Converts a centre point to a top-left corner. For a full-screen test, x=240 and w=480
		// give a left edge of 0.
		return isTouchEvent (eventType, x-w/2, y-h/2, w, h);
	}	

	public static bool isTouchEventDist (int eventType, Vector2 pos, float dist) {
		return (
				isTouchEvent (eventType) &&
				Vector2.Distance(new Vector2 (Util.touchPosX,Util.touchPosY),pos) <= dist);
	}


	// 描画処理
	public static void drawTexture (
		int texId, int drawX, int drawY, int anchor, float scale, float alpha) {
		
		// A missing slot is logged and skipped instead of throwing.
		if (texImg [texId] == null) {
			Debug.Log ("drawTexture tex none texId:" + texId);
			return;
		}
		
		float width = texImg [texId].width * scale;
		float height = texImg [texId].height * scale;
		//画像描画先の初期化
		GUI.color = new Color (1, 1, 1, alpha);
		GUI.DrawTexture (Util.getDrawRect (drawX, drawY, width, height, anchor), texImg [texId]);
		GUI.color = new Color (1, 1, 1, 1);//色を元に戻しておく
	}
	
	
	/// <summary>
	/// Global mirror switch read only by the source-rect overload. Callers set it just before one
	/// draw and clear it right after.
	/// </summary>
	static private bool isFlipX = false;
	public static void drawTexture (
		int texId, int drawX, int drawY, int anchor, float scale, float alpha,
		int srcX, int srcY, int srcW, int srcH) {
		float width = srcW * scale;
		float height = srcH * scale;
		// Mirrors by starting the source at its right edge with a negative width, which reverses
		// the UV rectangle.
		if(isFlipX){
			srcX += srcW;
			srcW *= -1;
		}
		//画像描画先の初期化
		GUI.color = new Color (1, 1, 1, alpha);
		// Texture coordinates start at the bottom-left, so the v origin is 1 - (srcY + srcH) /
		// height. For a 128-pixel-high texture with srcY 64 and srcH 64, v is 0, the bottom half,
		// which means srcY counts from the top.
		GUI.DrawTextureWithTexCoords (
			Util.getDrawRect (drawX, drawY, width, height, anchor), texImg [texId], 
			new Rect ((float)srcX/texImg[texId].width, 1-((float)(srcY + srcH) / texImg[texId].height), 
			(float)srcW/texImg[texId].width, (float)srcH/texImg[texId].height));
		GUI.color = new Color (1, 1, 1, 1);//色を元に戻しておく
	}

	public static void drawTextureRotate (
		int texId, int drawX, int drawY, int anchor, float scale, float alpha,
		int srcX, int srcY, int srcW, int srcH, float angle) {
		
		// The pivot is converted to device pixels the same way Util maps canvas points, so the
		// sprite turns about its anchor point.
		float devX = drawX * Util.screenScale + Util.devOffsetX;
		float devY = drawY * Util.screenScale + Util.devOffsetY;
		Vector2 pivot = new Vector2(devX,devY);
		GUIUtility.RotateAroundPivot(angle,pivot);
		drawTexture (texId, drawX, drawY, anchor, scale, alpha, srcX, srcY, srcW, srcH);
		// The opposite rotation undoes the GUI matrix change so later draws are not rotated.
		GUIUtility.RotateAroundPivot(-angle,pivot);
	}

	public static void drawAnime (
		int texId, int drawX, int drawY, int anchor, float scale, 
		float alpha, int animNum, int frmId) {
		drawAnime(texId, drawX, drawY, anchor, scale, alpha, animNum, frmId,true);
	}
	public static void drawAnime (
		int texId, int drawX, int drawY, int anchor, float scale, 
		float alpha, int animNum, int frmId,bool isSide) {
		
		// Frames are equal slices laid side by side (isSide) or stacked. frmId is clamped to the
		// last frame, so callers can pass a growing counter. For example, frame 4 of a 5-frame,
		// 300-pixel-wide strip starts at x 240.
		if (frmId >= animNum) {
			frmId = animNum - 1;
		}
		int mwidth, mheight;
		int srcx, srcy;
		if (isSide) {
			mwidth = texImg[texId].width/animNum;
			mheight = texImg[texId].height;
			srcx = mwidth * frmId;
			srcy = 0;
		}else{
			mwidth = texImg[texId].width;
			mheight = texImg[texId].height/animNum;
			srcx = 0;
			srcy = mheight * frmId;
		}

		drawTexture (texId, drawX, drawY, anchor, scale, alpha, srcx, srcy, mwidth, mheight);
	}

	private static void drawTextureRotate (
		int texId, int drawX, int drawY, int anchor, float scale, 
		float alpha, float angle) {
		
		float devX = drawX * Util.screenScale + Util.devOffsetX;
		float devY = drawY * Util.screenScale + Util.devOffsetY;
		Vector2 pivot = new Vector2(devX,devY);
		GUIUtility.RotateAroundPivot(angle,pivot);
		drawTexture (texId, drawX, drawY, anchor, scale, alpha);
		GUIUtility.RotateAroundPivot(-angle,pivot);
	}
	
	
	public static void fillRect (int x, int y, int w, int h, int rrggbb, float alpha) {
		// Splits a 0xRRGGBB value into channels; 0x0076C3 gives 0, 118 and 195.
		int red = (rrggbb & 0xFF0000) >> 16;
		int green = (rrggbb & 0x00FF00) >> 8;
		int blue = (rrggbb & 0x0000FF);
		Util.fillRect (
			Util.getDrawRect (x, y, w, h, A_LEFT_TOP), 
			new Color ((float)red / 0xFF, (float)green / 0xFF, (float)blue / 0xFF, alpha));
	}

	public static void setFlash (int rrggbb) {
		s_flashColor = rrggbb;
		s_flashAlpha = 1f;
	}
	
	private static int GetTouchX () {
		return Util.touchPosX;
	}
	private static int GetTouchY () {
		return Util.touchPosY;
	}

	static private int getRandom (int min, int max) {
		return min + rnd(max - min + 1);
	}

	static private void drawNumber (int num, int size, int drawX, int drawY) {
		drawNumber(num, size, drawX, drawY, false, 8);
	}
	static private void drawNumber (int num, int size, int drawX, int drawY, 
	                         	bool isZeropadding, int charNum) {
		drawNumber(num, size, drawX, drawY, isZeropadding, charNum, 1f);
	}
	static private void drawNumber (int num, int size, int drawX, int drawY, 
	                         	bool isZeropadding, int charNum, float drawA) {
		// 数値表示
		int texId = TEX_NUM_S + size;
		// The small strip holds 10 digit cells and the large one 11. paint_play draws the large
		// strip's extra cell as frame 10 between two numbers.
		int crtSliceW = (size == SIZE_S) ? texImg [texId].width / 10 : texImg [texId].width / 11;
		int sliceH = texImg [texId].height;
		int sliceSrcX = 0;
		int sliceSrcY = 0;
		// Right-aligns the number in charNum cells, drawing the lowest digit in the rightmost cell
		// and moving left. For 45 with charNum 3 and no padding, 5 goes in cell 2 and 4 in cell 1,
		// then the loop stops. A value of 0 still draws one 0.
		for (int j = 0; j < charNum; j++) {
			sliceSrcX = (num % 10) * crtSliceW;
			drawTexture (texId, drawX + (charNum - 1 - j) * crtSliceW, drawY, A_LEFT, 1f, drawA, sliceSrcX, sliceSrcY, crtSliceW, sliceH);
			num /= 10;
			if (!isZeropadding && num == 0) {
				break;
			}
		}
	}

	static private void drawNumberLeft (int num, int size, int drawX, int drawY, float drawA) {
		// 数値表示
		int texId = TEX_NUM_S + size;
		int crtSliceW = (size == SIZE_S) ? texImg [texId].width / 10 : texImg [texId].width / 11;
		int sliceH = texImg [texId].height;
		int sliceSrcX = 0;
		int sliceSrcY = 0;
		int TEMPnum = num;
		int numCnt = 1;
		// Counts digits first so the number starts at drawX; 120 gives 3 digits at drawX, drawX+w
		// and drawX+2w.
		while(TEMPnum >= 10){
			numCnt++;
			TEMPnum /= 10;
		}
		for (int j = 0; j < numCnt; j++) {
			sliceSrcX = (num % 10) * crtSliceW;
			drawTexture (texId, drawX + (numCnt - 1 - j) * crtSliceW, drawY, A_LEFT, 1f, drawA, sliceSrcX, sliceSrcY, crtSliceW, sliceH);
			num /= 10;
		}
	}

	static private void update_slctLv(){
		playBGM(BGM_SELECT,true);
		int px = 30;
		// The left arrow or a rightward flick of more than 30 px goes to the previous level, and
		// the other side goes to the next. Both wrap, so going back from lv 0 gives 19.
		if(isTouchEventCenter(TOUCH_TRIGGER,40,SCR_H/2,96,96)
		   || isFlickEvent(DIR_R,px)){
			lv = (lv - 1 + LEVEL_NUM) % LEVEL_NUM;
			playSE(SE_BTN_OK);
		}else if(isTouchEventCenter(TOUCH_TRIGGER,SCR_W-40,SCR_H/2,96,96)
		   || isFlickEvent(DIR_L,px)){
			lv = (lv + 1)%LEVEL_NUM;
			playSE(SE_BTN_OK);
		}

		// The button itself changes scene to play, and mode is set in the same frame, before
		// init_play runs.
		if(s_btn[BTN_PLAY].update()){
			mode = MODE_CHALLENGE;
		}
		s_btn[BTN_BACK].update();
	}

	static void paint_slctLv() {
		drawBg(BG_MENU);

		drawTexture (TEX_WINDOW, SCR_W / 2, WND_Y, A_VCENTER_HCENTER,1f,1f);
		
		drawTexture(TEX_WND_BTM, SCR_W / 2, 528, A_VCENTER_HCENTER,1f,1f);
		drawTexture(TEX_SGN_BONUS, SCR_W / 2, 470, A_VCENTER_HCENTER,1f,1f);

		int cx = 200;
		for(int i=0;i<2;i++){
			drawTexture(TEX_CBOX, 70+(cx*i),525, A_VCENTER_HCENTER,1f,1f);
			// The mission mark for this level and slot i is stored at DATA_CLEAR + lv*3 + 1 + i.
			if(getRecord(DATA_CLEAR + lv * 3 + 1 + i) > 0){
				drawAnime(TEX_ANM_CHECK, 70+(cx*i),525, A_VCENTER_HCENTER,1f,1f,5,4);
			}

			drawAnime(TEX_SGN_AIM, 140+(cx*i),525, A_VCENTER_HCENTER,1f,1f,7
			          ,CLEAR_NUM[lv,1+i*2]);
			// Counts of 0 or less belong to missions without a number and are not drawn.
			if(CLEAR_NUM[lv,2+i*2] > 0){
				drawNumberLeft(CLEAR_NUM[lv,2+i*2],SIZE_S,175+(cx*i),525,1f);
			}

		}

		drawTexture(TEX_SGN_SS, SCR_W / 2, 240, A_VCENTER_HCENTER,1f,1f);
		int ny = 360;
		drawTexture(TEX_TARGET, SCR_W / 2, ny, A_VCENTER_HCENTER,1f,1f);

		drawNumber(CLEAR_NUM[lv,0],SIZE_L,SCR_W / 2,ny,false,3);

		if(getRecord(DATA_CLEAR + lv * 3) > 0){
			drawTexture(TEX_SGN_CLEARMARK, SCR_W / 2, START_Y, A_VCENTER_HCENTER,1f,1f);		
		}

		// The arrows bob 15 px either way; the left one is mirrored, which needs the source-rect
		// overload and an explicit 108x70 rect.
		int cx2 = (int)(60-(Mathf.Sin(s_updateCnt*5)*15));
		isFlipX = true;
		drawTexture(TEX_ARROW,cx2,ny, A_VCENTER_HCENTER,1f,1f,0,0,108,70);
		isFlipX = false;
		drawTexture(TEX_ARROW,SCR_W-cx2,ny, A_VCENTER_HCENTER,1f,1f);
		
		// PLAY pulses only while no button is locked.
		if(Btn.s_lockBtn == -1){
			s_btn[BTN_PLAY].drawScale(s_updateScale);
		}else{
			s_btn[BTN_PLAY].draw ();
		}
		s_btn[BTN_BACK].draw ();
	}

	static private void update_rslt(){
		// The result reveals at fixed times: height at 1 s, fit count at 2 s, rank at 3 s and a
		// sound at 4 s. After 5 s the back button takes a tap anywhere on the canvas.
		if(rsltStp < 2 && s_updateCnt > rsltStp+1){
			playSE(SE_JUMP);
			rsltStp++;
		}else if(rsltStp == 2  && s_updateCnt > 3){
			playSE(SE_BTN_HELP);
			rsltStp++;
		}else if(rsltStp == 3  && s_updateCnt > 4){
			playSE(SE_JUSTFIT);
			rsltStp++;
		}else if(rsltStp == 4  && s_updateCnt > 5){
			playBGM(BGM_SELECT,true);
			if(s_btn[BTN_BACK].update (SCR_W/2, SCR_H/2, SCR_W, SCR_H)){
				// A result of 100 or more also requests an interstitial on the way back.
				if(rsltHgt >= 100)
				{
					isRequestInterstitial = true;
				}
			}
		}
	}
	
	static private void paint_rslt() {
		drawBg(BG_MENU);
		drawTexture (TEX_WINDOW, SCR_W / 2, WND_Y, A_VCENTER_HCENTER,1f,1f);
		drawTexture(TEX_SGN_RSLT, SCR_W / 2, 240, A_VCENTER_HCENTER,1f,1f);
		int px1 = 180;
		int px2 = 300;
		int py = 300;
		int py2 = 370;
		drawTexture(TEX_SGN_HGT, px1, py,A_VCENTER_HCENTER,1f,1f);		
		if(rsltStp >= 1){
			drawNumber(rsltHgt,SIZE_S,px2,py,false,4);
		}
		drawTexture(TEX_SGN_JUST, px1, py2,A_VCENTER_HCENTER,1f,1f);		
		if(rsltStp >= 2){
			drawNumber(rsltJst,SIZE_S,px2,py2,false,4);
		}
		drawTexture(TEX_WND_BTM, SCR_W / 2, 528, A_VCENTER_HCENTER,1f,1f);
		drawTexture(TEX_SGN_RANK, SCR_W / 2, 470, A_VCENTER_HCENTER,1f,1f);
		if(rsltStp >= 3){
			// The rank sheet holds 10 frames stacked vertically, matching getRnk's range of 0 to
			// 9.
			drawAnime(TEX_ANM_RANK, SCR_W / 2, 530, A_VCENTER_HCENTER
			          ,1f,1f,10,rsltRnk,false);
		}
		
		if(rsltStp == 4  && s_updateCnt > 5 ){
			s_btn[BTN_BACK].draw ();
		}
	}
	
	static private void init_play() {
		flypan = new Vector2(ADDBLK_X,ADDBLK_Y);
		lstTower = new List<Blk>();
		lstObj = new List<Obj>();
		isLast = false;
		landingBaseX = 240;
		topBrkOffX = 0;
		gotoY = 0;
		cameraY = 0;
		// life 2 allows two losses; the third loss ends the run in PS_GAMEOVER.
		life = 2;
		playCnt = 0;
		playState = PS_READY;
		jumpPow = 0;
		// lstTower is new and empty here, so addBlk always creates an ordinary block first.
		addBlk ();
		rsltStp = rsltLv3 = rsltHgt = rsltJst = rsltRnk = 0;
		objNum = 0;
		// Ten background objects are placed up front, one every 240 px upward; updateObj replaces
		// them as they drop far below.
		for (int i = 0; i < 10; i++) {
			addObj ();
		}
		isJglTicket = true;
		if(mode == MODE_HOPPING){
			justDrawCnt = -1f;
			hopHeight = LANDING_Y;
			hopInput =0;
			// In hopping, the record line starts at the stored best height.
			hopHilineY = num2hgt(getRecord(DATA_HIHOP)); 
		}
	}
	
	private static int hgt2num(float hamY){
		// Converts a canvas y to a height in blocks, truncated and never negative. y=115 gives
		// (475-115)/36 = 10.
		int n  = (int)((LANDING_Y-hamY)/BLK_H);
		if(n<0) n = 0;
		return n;
	}
	private static int num2hgt(int num){
		// The inverse of hgt2num: 10 gives 475 - 360 = 115.
		return LANDING_Y-(num*BLK_H);
	}
	
	private static void update_hopping(){
		if(playState != PS_GAMEOVER){
			playBGM(BGM_HOPPING,true);
		}
		playCnt += gameDeltaTime();
		if (startDrawCnt > 0) {
			startDrawCnt -= gameDeltaTime();
		}		
		if (justDrawCnt > -0.3f) {
			justDrawCnt -= gameDeltaTime();
		}
		switch(playState){
		case PS_READY:
			if(isJglTicket){
				playSE(SE_READY);
				isJglTicket = false;
			}
			if (playCnt > 2f) {
				playState = PS_FREE;
				startDrawCnt = TIME_START;
				playSE(SE_GO);
			}
			break;
		case PS_FREE:
			float n = 0.3f;
			float m = 3.5f;
			flypanTime += gameDeltaTime();
			// The pan bobs vertically around y 540 by up to ±90 px.
			flypan.y = 540 + (n * Mathf.Sin(flypanTime*m) * 300);
			crtBlk.m_pos.y = flypan.y;
			if(isTouchEventCenter(TOUCH_TRIGGER,SCR_W/2,SCR_H/2,SCR_W,SCR_H)){
				playCnt = 0;
				playState = PS_THROW;
				// A tap while the pan is lower gives a stronger hop. At y 630 the speed is 600 +
				// 630 - 450 = 780.
				hopPow = (HOP_START + flypan.y-HOPMAX_Y);
				jumpPow = hopPow ;
				hopInput = 0;
				crtBlk.m_isOnThePan = false;
			}
			break;
		case PS_THROW:
			crtBlk.m_pos.y -= jumpPow * gameDeltaTime();
			jumpPow -= JUMP_GRAVITY * gameDeltaTime();
			
			// The pan follows the block up but stops at HOPMAX_Y.
			flypan.y = crtBlk.m_pos.y;
			if(flypan.y < HOPMAX_Y){
				flypan.y = HOPMAX_Y;
			}
			
			if(hopHeight > crtBlk.m_pos.y){
				hopHeight = crtBlk.m_pos.y;
			}
			
			// The camera target keeps the block near canvas y 300. moveA2B moves slowly but never
			// lets the camera trail by more than 110 px.
			gotoY = -crtBlk.m_pos.y + 300;
			cameraY = moveA2B (gotoY, cameraY, JUSTMOVE_SPEED * gameDeltaTime(), 110f);
			if(cameraY < 0){
				cameraY = 0;
			}
			// Checks run only while the block is falling.
			if(jumpPow < 0){
				// Passing above the record line raises DATA_HIHOP at once. hopMiss saves it later.
				if(hopHilineY> hopHeight){
					int num = hgt2num(hopHeight);
					if(num >= getRecord(DATA_HIHOP)){
						setRecord(DATA_HIHOP,num);
						hopHilineY = num2hgt(getRecord(DATA_HIHOP)); 
					}
				}
				// A tap while the block is still falling counts as a miss.
				if(hopInput == 0 && 
				   isTouchEventCenter(TOUCH_TRIGGER,SCR_W/2,SCR_H/2,SCR_W,SCR_H)){
					hopInput = -1;
					playJGL(SE_BTN_CANCEL);
				}
				
				// Contact with the pan is the block reaching the pan's y, which is never above
				// HOPMAX_Y.
				if(crtBlk.m_pos.y >= flypan.y){
					crtBlk.m_pos.y = flypan.y = HOPMAX_Y;
					if(hopInput == -1){
						playState = PS_GAMEOVER;
						hopMiss();
					}else{
						crtBlk.m_isOnThePan = true;
						crtBlk.m_isBestJump = false;
						crtBlk.m_pos.y = flypan.y;
						playCnt = 0;
						playState = PS_LANDING;
						int num = hgt2num(hopHeight);
						
						// Between 30 and 70 blocks of height, a landing adds a plane half of the
						// time.
						if(30 < num && num < 70 && rnd(2)== 0){
							addPlane();
						}
					}
				}
			}
			break;
		case PS_LANDING:
			// jumpPow arrives negative from the fall and rises by hopPow*5 per second.
			jumpPow += hopPow * gameDeltaTime()*5;
			// Without a good tap it is held at -300, so block and pan sink at 300 px/s toward
			// DEAD_Y. After a tap it climbs to 0 and the hop starts.
			if(hopInput < 1 && jumpPow > HOP_LANDMAX){
				jumpPow = HOP_LANDMAX;
			}else if(jumpPow >= 0){
				jumpPow = 0;
			}
			crtBlk.m_pos.y -= jumpPow * gameDeltaTime();
			flypan.y = crtBlk.m_pos.y;
			if(hopInput == 0 && 
			   isTouchEventCenter(TOUCH_TRIGGER,SCR_W/2,SCR_H/2,SCR_W,SCR_H)){
				playCnt = 0;
				// Depth below HOPMAX_Y decides the tap. Under 120 px is a weak hop that adds 80 %
				// of the depth; otherwise a strong hop adds 120 %. A tap at y 600 is 150 px deep
				// and adds 180 to hopPow.
				float fp = flypan.y-HOPMAX_Y;
				Debug.Log("nowPow:"+fp);
				if(fp < 120f){
					fp *= 0.8f;
					hopInput = 1;
					playJGL(SE_ON);
				}else{
					justDrawCnt = TIME_JUST;
					fp *= 1.2f;
					hopInput = 2;
					playJGL(SE_TOPPING);
				}
				// hopPow keeps growing over the run, so each good hop goes higher than the last.
				hopPow += fp;
			}
			if(hopInput == 1 || hopInput == 2){
				if(jumpPow >= 0){
					playState = PS_THROW;
					jumpPow = hopPow;
					if(hopInput == 2){
						crtBlk.m_isBestJump = true;
						playSE(SE_BESTJUMP);
					}else{
						crtBlk.m_dir = 1+rnd(3);
						crtBlk.m_face = rnd(3);
						playSE(SE_JUMP);
					}
					hopInput = 0;
					crtBlk.m_isOnThePan = false;
				}
			}else if(hopInput < 1 && flypan.y > DEAD_Y){
				flypan.y = crtBlk.m_pos.y = DEAD_Y;
				playState = PS_GAMEOVER;
				hopInput = -1;
				hopMiss();
			}
			
			break;
		case PS_GAMEOVER:
			// After a miss, the block drifts right and arcs under gravity from the upward speed of
			// 600 set by hopMiss.
			crtBlk.m_pos.x += 120 * gameDeltaTime();	
			crtBlk.m_pos.y -= jumpPow * gameDeltaTime();
			jumpPow -= JUMP_GRAVITY * gameDeltaTime();
			if(isJglTicket && playCnt > 2f){
				playSE(JGL_GAMEOVER);
				isJglTicket = false;
			}
			// After 2 s, a tap returns to the menu and requests an interstitial.
			if (playCnt > 2f && isTouchEventCenter(TOUCH_TRIGGER,SCR_W/2,SCR_H/2,SCR_W,SCR_H)) {
				isRequestInterstitial = true;
				changeScene(SCENE_MENU);
			}
			break;
		}
		// Hopping has no tower, so only objects and the held block advance.
		updateObj();
		if (crtBlk != null) {
			crtBlk.update ();
		}
	}
	
	static void hopMiss() {
		playCnt = 0;
		stopBGM ();
		playSE(SE_GAMEOVER);
		// Saves the hopping record written during the run.
		gameSave();
		isJglTicket = true;
		jumpPow = 600;
		crtBlk.m_face = FACE_CRY;
	}

	static float moveA2B (float goal, float start, float speed, float maxdist) {
		float ret;
		// Steps start toward goal by speed, but never lets the distance exceed maxdist. For goal
		// 500, start 300, speed 2 and maxdist 110, the step gives 302, which is then pulled up to
		// 390.
		if (goal < start) {
			ret = start - speed;
			if (ret < goal) {
				ret = goal;
			}
			else if (goal + maxdist < ret) {
				ret = goal + maxdist;
			}
		}
		else {
			ret = start + speed;
			if (ret > goal) {
				ret = goal;
			}
			else if (goal - maxdist > ret) {
				ret = goal - maxdist;
			}
		}
		return ret;  
	}

	private static void update_play () {
		if(playState != PS_GAMEOVER && playState != PS_CLEAR){
			if(mode == MODE_CHALLENGE){
				playBGM(BGM_GAME,true);
			}else{
				playBGM(BGM_ENDLESS,true);
			}
		}
		playCnt += Time.deltaTime;
		if (startDrawCnt > 0) {
			startDrawCnt -= gameDeltaTime();
		}
		
		if (justDrawCnt > -0.3f) {
			justDrawCnt -= gameDeltaTime();
		}
		switch(playState){
		case PS_READY:
			if(isJglTicket){
				playSE(SE_READY);
				isJglTicket = false;
			}
			if (playCnt > 2f) {
				playState = PS_FREE;
				startDrawCnt = TIME_START;
				playSE(SE_GO);
			}
			break;
		case PS_ADDBLK:
			crtBlk = null;
			// The camera snaps to its target, and the pan is placed in world space so it appears
			// at canvas y ADDBLK_Y + 30, whatever the camera offset.
			cameraY = gotoY ;
			flypan.y = ADDBLK_Y - gotoY;
			playCnt = 0;
			jumpPow = 0;
			playState = PS_FREE;
			addBlk();
			break;
		case PS_FREE:
            // A new topping rests for TIME_TOPPINGWAIT, while its sign shows, before the swing
            // starts.
            if (isLast && crtBlk != null && crtBlk.m_updateCnt < TIME_TOPPINGWAIT)
            {
                break;
            }
            float n = 0.3f;
			float m = 3.5f;
			flypanTime += gameDeltaTime();
			// The pan swings left and right around x 240 by up to ±144 px.
			flypan.x = ADDBLK_X + (n * Mathf.Sin(flypanTime*m) * SCR_W);
			crtBlk.m_pos.x = flypan.x;
			// Only ordinary blocks toast. The sizzle sound marks the steps to levels 1 and 2;
			// level 3 uses the ash sound below instead.
			if(!isLast){
				int x = crtBlk.getToastLv();
				crtBlk.m_toast += gameDeltaTime();
				int y = crtBlk.getToastLv();
				if(x < y && y < 3){
					playSE(SE_KOGE);
				}
			}
			
			// A block left 15 s on the pan burns. It counts for the C_TOAST_L3_0 mission and costs
			// a life in PS_TIMEOVER.
			if(crtBlk.m_toast >= TIME_TOAST_L3){
				rsltLv3++;
				playCnt = 0;
				playState = PS_TIMEOVER;
				setVibrate(TIME_VIB);
				playSE(SE_ASH);
			}else{
				if(isTouchEventCenter(TOUCH_TRIGGER,SCR_W/2,SCR_H/2,SCR_W,SCR_H)){
					playCnt = 0;
					playState = PS_THROW;
					// The topping is simply dropped from 180 px above the landing line.
					if(isLast){
						jumpPow = 0;
					}else{
						jumpPow = JUMP_START;
					}
					crtBlk.m_isOnThePan = false;
					// A throw within 5 px of centre, before the block reaches toast level 1, is a
					// best jump. It is 20 % faster, 960 px/s, and steers toward the tower while
					// falling.
					if(Util.dist(ADDBLK_X,(int)flypan.x) < 5 && !isLast && crtBlk.m_toast < TIME_TOAST_L1){
						crtBlk.m_isBestJump = true;
						jumpPow *= 1.2f;
						if(!isLast){
							playSE(SE_BESTJUMP);
						}
					}else{
						if(!isLast){
							playSE(SE_JUMP);
						}
					}
				}
				break;
			}
			break;
		case PS_THROW:
			// The pan kicks up for 0.1 s and drops back for 0.1 s, then fades at 1 alpha per
			// second.
			if(playCnt < 0.1f){
				flypan.y -= jumpPow * gameDeltaTime();
			}else if(playCnt < 0.2f){
				flypan.y += JUMP_START * gameDeltaTime();
			}else{
				flypanA -= gameDeltaTime();
			}
			crtBlk.m_pos.y -= jumpPow * gameDeltaTime();
			jumpPow -= JUMP_GRAVITY * gameDeltaTime();
			if(crtBlk.m_isBestJump && jumpPow < 0){
				// While falling, the best jump moves toward landingBaseX by 1 % of its falling
				// speed each frame.
				crtBlk.m_pos.x = moveAtoBspdN(crtBlk.m_pos.x,landingBaseX,-jumpPow*0.01f);
			}
			
			// Landing is judged once the block is falling and has passed the landing line.
			if(jumpPow < 0 && crtBlk.m_pos.y > landingY()){
				flypanA = 0;
				// gap is the horizontal distance to the top of the tower. Up to 5 is a fit, up to
				// 36 a plain landing, and 37 to 53 a landing with an ouch face. 54 to 107 bounces
				// off; 108 or more falls past.
				int gap = Util.dist((int)crtBlk.m_pos.x,(int)landingBaseX);
				if(gap < 36 + 18){
					crtBlk.m_isBestJump = false;
					crtBlk.m_pos.y = landingY();
					if(gap <= 5){
						rsltJst++;
						justDrawCnt = TIME_JUST;
						setVibrate(TIME_VIB);
						crtBlk.m_face = FACE_SMILE;
						playSE(SE_ON);
					}else if(gap > 36){
						crtBlk.m_face = FACE_OUCH;
						playSE(SE_GIRI);
					}else{
						playSE(SE_ON);
					}
					// The first block sits on the ground, so it never tilts.
					if(lstTower.Count > 0){
						// The tilt speed grows with the offset; 20 px off gives 30 per second.
						crtBlk.m_anglePow = (crtBlk.m_pos.x-landingBaseX)*1.5f;
					}
					// The new block's centre becomes the landing target until updateTower
					// recomputes it with sway.
					landingBaseX = crtBlk.m_pos.x;
					playCnt = 0;
					if(isLast){
						playState = PS_CLEAR;
						stopBGM();
						playSE(JGL_CLEAR);
						chkMission();
					}else{
						playState = PS_LANDING;
					}
					// The stored x drops the tower's current sway, and m_offX keeps it, so draw
					// adds it back.
					crtBlk.m_pos.x -= topBrkOffX;
					crtBlk.m_offX = topBrkOffX;
					lstTower.Add(crtBlk);

					// The camera target lags four blocks behind the tower height. Ten blocks give
					// 360 - 144 = 216; four or fewer give 0.
					gotoY  = towerH()-(BLK_H*4);
					if(gotoY <= 0){
						gotoY = 0;
					}
				}else if(gap < 36+36+36){
					// A near miss stops dead at the landing line and then falls from rest in
					// PS_MISS.
					jumpPow = 0;
					crtBlk.m_isBestJump = false;
					crtBlk.m_pos.y = landingY();
					crtBlk.m_anglePow = (crtBlk.m_pos.x-landingBaseX)*1.5f;
					crtBlk.m_face = FACE_OUCH;
					playCnt = 0;
					playState = PS_MISS;
					setVibrate(TIME_VIB);
					playSE(SE_OUCH0);
				}else{
					crtBlk.m_face = FACE_CRY;
					playCnt = 0;
					playState = PS_MISS;
					setVibrate(TIME_VIB);
					playSE(SE_OUCH1);
				}
				// While the tower is between 30 and 70 blocks, each landing or miss adds a plane
				// about one time in six.
				if(30 < lstTower.Count && lstTower.Count < 70 && rnd(6)== 0){
					addPlane();
				}
			}
			break;
		case PS_LANDING:
			// The camera creeps up 36 px/s toward its target while the block settles.
			if(cameraY < gotoY){
				cameraY += 36*gameDeltaTime();
			}
			// At 0.5 s the tilt reverses once; clearing jumpPow keeps it from reversing again. At
			// 1 s the block settles and a new one is made.
			if(playCnt > 0.5f && jumpPow != 0){
				crtBlk.m_anglePow *= -1;
				jumpPow = 0;
			}
			if(playCnt > 1){
				crtBlk.m_angle = 0;
				crtBlk.m_updateCnt = 0;
				playState = PS_ADDBLK;
			}
			break;
		case PS_MISS:
			// A miss has two phases. The block falls to the ground, then, unless it is a topping,
			// runs off toward the nearer edge, bouncing with doubled gravity.
			if(!crtBlk.m_isRun){
				crtBlk.m_pos.y -= jumpPow * gameDeltaTime();
				jumpPow -= JUMP_GRAVITY * gameDeltaTime();
				if(crtBlk.m_pos.y > LANDING_Y){
					crtBlk.m_isBestJump = false;
					crtBlk.m_isRun = true;
					crtBlk.m_face = FACE_CRY;
					crtBlk.m_angle = 0;
					crtBlk.m_anglePow = 0;
					crtBlk.m_pos.y = LANDING_Y;
					crtBlk.m_dir = crtBlk.m_pos.x < SCR_W/2 ? DIR_L : DIR_R;
					crtBlk.m_updateCnt = 0;
				}
			}else if(!crtBlk.m_isTopping){
				crtBlk.m_pos.y -= jumpPow * gameDeltaTime();
				jumpPow -= (JUMP_GRAVITY*2) * gameDeltaTime();
				if(crtBlk.m_pos.y > LANDING_Y){
					jumpPow = 200;
					crtBlk.m_pos.y = LANDING_Y;
				}
				float speed=400;
				if(crtBlk.m_dir == DIR_L){
					crtBlk.m_pos.x -= speed * gameDeltaTime();
				}else{
					crtBlk.m_pos.x += speed * gameDeltaTime();
				}
			}	
			// The loss completes when the block is more than one block width off screen, or for a
			// topping 2 s after it hits the ground.
			if(crtBlk.m_pos.x < -BLK_W || SCR_W+BLK_W < crtBlk.m_pos.x
			   || (crtBlk.m_isTopping && crtBlk.m_isRun && TIME_TOPPINGWAIT < crtBlk.m_updateCnt)){
				if(life > 0){
					life--;
					playState = PS_ADDBLK;
				}else{
					playState = PS_GAMEOVER;
					playCnt = 0;
					stopBGM();
					playSE(SE_GAMEOVER);
					isJglTicket = true;
				}				
			}
			break;
			
		case PS_TIMEOVER:
			if(playCnt > 1){
				// After 1 s the burnt block sinks at 200 px/s with the pan.
				flypan.y += SGNFALL_SPEED * gameDeltaTime()/3;
				crtBlk.m_pos.y = flypan.y;
			}
			if(playCnt > 3){
				if(life > 0){
					life--;
					playState = PS_ADDBLK;
				}else{
					playState = PS_GAMEOVER;
					playCnt = 0;
					flypanA = 0;
					crtBlk = null;
					stopBGM();
					playSE(SE_GAMEOVER);
					isJglTicket = true;
				}
			}
			break;
		case PS_GAMEOVER:
			// On game over the camera slides back to the ground at 144 px/s.
			lastCameraMove();
			if(isJglTicket && playCnt > 2f){
				playSE(JGL_GAMEOVER);
				isJglTicket = false;
			}
			if (playCnt > 2f && isTouchEventCenter(TOUCH_TRIGGER,SCR_W/2,SCR_H/2,SCR_W,SCR_H)) {
				// Endless runs go to the result screen and save a new high score. Challenge runs
				// go back to level select.
				if(mode == MODE_ENDLESS){
					rsltHgt = lstTower.Count;
					rsltRnk = getRnk(rsltHgt);
					if(getRecord(DATA_HISCORE)<rsltHgt){
						setRecord(DATA_HISCORE,rsltHgt);
						gameSave();
					}
					stopSE ();
					changeScene(SCENE_RSLT);
				}else{
					changeScene(SCENE_SLCTLV);
				}
			}
			break;
		case PS_CLEAR:
			// The first 5 s after a clear only show the result; after that each mission's check
			// animation plays in turn.
			if(playCnt < 3){
			}else if(playCnt < 5){
				break;
			}else{
				for(int i=0;i<2;i++){
					if(challengeDrawCnt[i] > 0){
						// The check sound plays on the first frame, while the timer still equals
						// TIME_CHECK.
						if(challengeDrawCnt[i] >= TIME_CHECK){
							playSE(SE_CHECK);
						}
						challengeDrawCnt[i] -= gameDeltaTime(); 
						if(challengeDrawCnt[i] <= 0){
							challengeDrawCnt[i] = 0;
						}
						// The return ends the whole frame, so objects, tower and block stop moving
						// while a check mark animates.
						return;
					}
				}
				if (
					isTouchEventCenter(TOUCH_TRIGGER,SCR_W/2,SCR_H/2,SCR_W,SCR_H))
				{
					changeScene(SCENE_SLCTLV);
					isRequestInterstitial = true;
				}
			}
			break;
		}
		updateObj();
		updateTower();
		if (crtBlk != null) {
			crtBlk.update ();
		}
	}

	static void chkMission(){
		// Reaching the top marks the level cleared even if neither mission succeeds.
		setRecord(DATA_CLEAR + lv * 3,1);
		gameSave();
		for(int i=0;i<2;i++){
			int checkId = CLEAR_NUM[lv,1+i*2];
			int checkNum = CLEAR_NUM[lv,2+i*2];
			// chkMission runs before the topping is added to lstTower, so only the stacked blocks
			// count.
			int tmpNum = lstTower.Count;
			int countNum = 0;
			int t3Id = -1;
			
			isChallengeClear[i] = false;
			bool isClear = false;
			switch(checkId){
			case C_TOAST_L0_X:
				for(int j=0; j<tmpNum; j++){
					Blk tmpBlk = lstTower[j];
					if(tmpBlk.getToastLv() == 0){
						countNum++;
					}
				}
				Debug.Log("C_TOAST_L0_X num:"+countNum);
				if(countNum >= checkNum){
					isClear = true;
				}
				break;
			case C_TOAST_L1_X:
				for(int j=0; j<tmpNum; j++){
					Blk tmpBlk = lstTower[j];
					if(tmpBlk.getToastLv() == 1){
						countNum++;
					}
				}
				if(countNum >= checkNum){
					isClear = true;
				}
				break;
			case C_TOAST_L2_X:
				for(int j=0; j<tmpNum; j++){
					Blk tmpBlk = lstTower[j];
					if(tmpBlk.getToastLv() == 2){
						countNum++;
					}
				}
				if(countNum >= checkNum){
					isClear = true;
				}
				break;
			case C_TOAST_L3_0:
				if(rsltLv3==0){
					isClear = true;
				}
				break;
			case C_JUSTFIT_X:
				if(rsltJst >= checkNum){
					isClear = true;
				}
				break;
			case C_STRIPE_X:
				// Counts changes in toast level between neighbouring blocks from the bottom up.
				// Levels 0, 1, 1, 2 give 2 changes.
				for(int j=0; j<tmpNum; j++){
					Blk tmpBlk = lstTower[j];
					int t = tmpBlk.getToastLv();
					if(t3Id != -1 && t3Id != t){
						countNum++;
					}
					t3Id = t;
				}
				if(countNum >= checkNum){
					isClear = true;
				}
				break;
			case C_NOMISS:
				// Only a run that never lost a life keeps life at 2.
				if(life >= 2){
					isClear = true;
				}
				break;
			}
			
			// Only successes write records, so a mission cleared earlier stays marked.
			if(isClear){
				isChallengeClear[i] = true;
				challengeDrawCnt[i] = TIME_CHECK;
				setRecord(DATA_CLEAR + lv * 3 +1+i,1);
				gameSave();
			}
		}
	}

	static private void lastCameraMove(){
		if(cameraY > 0 ){
		cameraY -= 144*gameDeltaTime();
		if(cameraY <= 0){
			cameraY = 0;
		}
		}
	}

	static private void addBlk() {
		// Once a challenge tower reaches its target height, the next piece is the topping. It
		// appears 180 px above the landing line, and the pan is hidden.
		if( lstTower != null && mode == MODE_CHALLENGE &&
		   CLEAR_NUM[lv,0] <= lstTower.Count){
			isLast = true;
			flypan.x = ADDBLK_X;
			flypan.y = landingY()-180;
			flypanA = 0;
			crtBlk = new Blk(flypan);
			crtBlk.m_isTopping = true;
			playSE(SE_TOPPING);
		}else{
			flypanA = 1;
			// Vector2 is a struct, so the block gets its own copy of the pan position and is moved
			// separately.
			crtBlk = new Blk(flypan);
		}
	}
	
	static private int getRnk(int towerHgt){
		// Maps height to a rank from 0 to 9. The bands get wider higher up: 0 to 10 gives 0, 41 to
		// 50 gives 4, and 151 or more gives 9.
		if(towerHgt < 11){
			return 0;
		}else if(towerHgt < 21){
			return 1;
		}else if(towerHgt < 31){
			return 2;
		}else if(towerHgt < 41){
			return 3;
		}else if(towerHgt < 51){
			return 4;
		}else if(towerHgt < 71){
			return 5;
		}else if(towerHgt < 101){
			return 6;
		}else if(towerHgt < 121){
			return 7;
		}else if(towerHgt < 151){
			return 8;
		}else{
			return 9;
		}
	}
	
	static int landingY() {
		// Ten blocks put the landing line at 475 - 360 = 115.
		return LANDING_Y - towerH();
	}
	
	static int towerH() {
		return lstTower.Count * BLK_H;
	}

	static void updateTower () {
		// The tower freezes in place once the level is cleared.
		if(playState == PS_CLEAR){
			return;
		}
		float mx = 80;
		float my = 5;
		// Sway grows with height. The offset amplitude is the block count minus 4, clamped to 0 to
		// 80 px. The angle amplitude is count*0.4, clamped to ±5.
		float ss = lstTower.Count-4;
		if(ss > mx){
			ss = mx;
		}else if(ss < 0){
			ss =0;
		}
		float spd = 1;
		

		float offBlk = ss * Mathf.Sin(Time.time*spd);
		float angleBlk = lstTower.Count*2 * Mathf.Sin(Time.time*spd)*0.2f;
		if(offBlk < -mx){
			offBlk = -mx;
		}else if(offBlk >  mx){
			offBlk =  mx;
		}
		if(angleBlk < -my){
			angleBlk = -my;
		}else if(angleBlk >  my){
			angleBlk =  my;
		}
		
		// Only the top twelve blocks sway, weighted linearly. With 20 blocks the top gets 16·sin
		// t, and the block six below it gets 8·sin t.
		int tn = lstTower.Count;
		if(tn > 12){
			tn = 12;
		}
		
		for (int i= 0;i < tn;i++) {
			int ii = lstTower.Count-1-i;
			
			// The bottom block never sways, so a one-block tower leaves landingBaseX as set at
			// landing.
			if(ii == 0){
				break;
			}
			
			Blk block = lstTower[ii];
			block.m_offX = offBlk*(tn-i)/tn;
			// The held block keeps its own tilt so its landing wobble can play out.
			if(block != crtBlk){
				block.m_angle = angleBlk*(tn-i)/tn;
			}
			// The top block sets the landing target including its sway, so the target moves with
			// the tower.
			if (i == 0) {
				landingBaseX = block.m_pos.x + block.m_offX;
				topBrkOffX = block.m_offX;
			}
			block.m_updateCnt += Time.deltaTime;
			// Idle blocks change face now and then, about once per 300 frames each, at most once a
			// second.
			if (playState == PS_FREE && block.m_updateCnt > 1f && rnd(300) == 0) {
				block.m_updateCnt = 0;
				block.m_face = rnd(4);
			}
		}//for
	}
	
	static void updateObj () {
		int n = lstObj.Count;
		// n is fixed before the loop, so objects that addObj appends are first updated on the next
		// frame.
		for(int i=0;i<n;i++){
			int ii = n-1-i;

			if(ii<0){
				break;
			}
			Obj obj = lstObj[ii];
			obj.update();
			
			// Distances are measured from the current landing line, or from the highest hop point
			// in hopping.
			int lyBase = (mode == MODE_HOPPING) ? (int)hopHeight : landingY();
			if((obj.m_type==OBJ_PLANE_L && obj.m_pos.x<-200) ||
			   (obj.m_type==OBJ_PLANE_R && obj.m_pos.x>440+240) ||
			   (lyBase < obj.m_pos.y - JUMP_START && !obj.m_isAddObj)){
				if(obj.m_type == OBJ_PLANE_L){
					obj.m_type = OBJ_PLANE_R;
					obj.m_pos.x = -200;
					obj.m_move.x = 100+rnd(30);
					obj.m_move.y = -20-rnd(8);
				}else if(obj.m_type == OBJ_PLANE_R){
					obj.m_type = OBJ_PLANE_L;
					obj.m_pos.x = 440+240;
					obj.m_move.x = -100-rnd(30);
					obj.m_move.y = 20+rnd(8);
				}else{
					obj.m_isAddObj = true;
					addObj();
				}
				obj = null;
			}
			
		}//for
	}
	static void addObj(){
		// Objects alternate sides at x 355 and 125 with up to ±40 px of jitter, and each is 240 px
		// above the last. The first is near y -360 and the eleventh near -2760.
		int px = (objNum%2==0) ? 355: 125; 
		int py = -360-240*objNum;
		px = px + rnd(81)-40;
		py = py + rnd(21)-10;
		int typ = 0;
		// From the eleventh object on, only the types from OBJ_STAR up are used.
		if(objNum >= 10){
			typ = OBJ_STAR+rnd(6);
		}else if(rnd(objNum) > 2){
			typ = OBJ_RAINBOW+rnd(3);
		}else{
			typ = rnd(5);
		}
		lstObj.Add(new Obj(typ,new Vector2(px,py)) );
		Debug.Log("addObj objNum:"+lstObj.Count);
		objNum++;
	}
	
	static void addPlane(){
		int n = OBJ_PLANE_L+rnd(2);
		int lyBase = (mode == MODE_HOPPING) ? (int)hopHeight : landingY();
		// A plane appears 60 to 180 px above the current line. Its speed is halved below, compared
		// with planes that wrap in updateObj.
		int pY = lyBase-60-rnd(120);
		Obj obj = new Obj(n,new Vector2(0,pY));
		if(n==OBJ_PLANE_L){
			obj.m_pos.x = 440+240;
			obj.m_move.x = -100-rnd(30);
			obj.m_move.y = 20+rnd(8);
		}else{
			obj.m_pos.x = -200;
			obj.m_move.x = 100+rnd(30);
			obj.m_move.y = -20-rnd(8);
		}
		obj.m_move.x /= 2;
		obj.m_move.y /= 2;
		lstObj.Add(obj );
	}
	
	private static void paint_play() {
		int r0 = 0;
		int g0 = 118;
		int b0 = 195;
		
		int r1 = 87;
		int g1 = 196;
		int b1 = 241;
		// Sky colour blends from light (87,196,241) at height 0 toward dark (0,118,195) at 100
		// blocks. At 50 it gives (43,157,218).
		int cTermMax = lstTower.Count;
		if(mode == MODE_HOPPING){
			cTermMax = hgt2num(crtBlk.m_pos.y);
		}
		if(cTermMax > 100){cTermMax = 100;}
		int r3 = (r0*cTermMax + r1*(100-cTermMax))/100;
		int g3 = (g0*cTermMax + g1*(100-cTermMax))/100;
		int b3 = (b0*cTermMax + b1*(100-cTermMax))/100;
		int cc = (r3 << 16) +(g3 << 8) + b3;
		if(Util.devOffsetY < 0){
			fillRect(0,-Util.devOffsetY,SCR_W,SCR_H+Util.devOffsetY*2,cc,1.0f);
		}else{
			fillRect(0, 0, SCR_W, SCR_H, cc ,1.0f);
		}
		// Three copies of the pattern layer wrap every 1428 px of scroll, giving an endless
		// backdrop.
		drawTexture(TEX_BG_AMI,SCR_W/2,(int)(SCR_H+cameraY)%(1428),A_CENTER_BOTTOM,1f,1f);
		drawTexture(TEX_BG_AMI,SCR_W/2,(int)(324+cameraY)%(1428),A_CENTER_BOTTOM,1f,1f);
		drawTexture(TEX_BG_AMI,SCR_W/2,(int)(-152+cameraY)%(1428),A_CENTER_BOTTOM,1f,1f);
		drawBg(BG_PLAY);
		
		int n = lstObj.Count;
		for(int i=0;i<n;i++){
			Obj obj = lstObj[i];
			// Objects and blocks more than 1200 px from the view position are skipped.
			if(Util.dist((int)(-cameraY), (int)obj.m_pos.y) < 1200){
				obj.draw();
			}
		}
		int m = lstTower.Count;
		for(int i=0;i<m;i++){
			Blk blk = lstTower[i];
			
			if(Util.dist((int)(-cameraY), (int)blk.m_pos.y) < 1200){
				blk.draw();
			}
		}
		if(mode == MODE_HOPPING){
			int py = -20;
			drawTexture(TEX_LIN_HIGH,SCR_W/2,(int)(hopHilineY + py + cameraY),A_VCENTER_HCENTER,1f,1f);
			drawTexture(TEX_LIN_DEAD,SCR_W/2,(int)(HOPMAX_Y + py + cameraY),A_VCENTER_HCENTER,1f,1f);
		}
		
		
		float flyPackY = 30+cameraY;
		
		// While the pan holds or has just thrown the block, the block is drawn between the pan's
		// back and front layers. Otherwise the block is drawn first and only the back layer
		// follows.
		if(mode == MODE_HOPPING || (jumpPow >= 0 && playState <= PS_THROW)){
			drawTexture(TEX_FLYPAN0, (int)flypan.x, (int)(flypan.y+flyPackY), A_VCENTER_HCENTER,1f,flypanA);
			crtBlk.draw();
			drawTexture(TEX_FLYPAN1, (int)flypan.x, (int)(flypan.y+flyPackY), A_VCENTER_HCENTER,1f,flypanA);
			if(crtBlk!=null && crtBlk.m_isOnThePan){
				// Smoke shows in the 1.8 s before each toast threshold and all the time once
				// burnt, with three puffs when burnt.
				if( (TIME_TOAST_L1-1.8f < crtBlk.m_toast && crtBlk.m_toast < TIME_TOAST_L1)
				   ||(TIME_TOAST_L2-1.8f < crtBlk.m_toast && crtBlk.m_toast < TIME_TOAST_L2)
				   ||(TIME_TOAST_L3-1.8f < crtBlk.m_toast && crtBlk.m_toast < TIME_TOAST_L3)
				   || crtBlk.m_toast > TIME_TOAST_L3 ){
					// Smoke cycles through 4 frames at 10 frames per second.
					int sn = (int)(playCnt*10)%4;
					drawAnime(TEX_ANM_SMOKE,(int)crtBlk.m_pos.x,(int)(crtBlk.m_pos.y+cameraY-45 ),A_VCENTER_HCENTER
					          ,1f,1f,4,sn);
					if(crtBlk.m_toast > TIME_TOAST_L3){
						int wys = 30;
						drawAnime(TEX_ANM_SMOKE,(int)crtBlk.m_pos.x-wys,(int)(crtBlk.m_pos.y+cameraY-45 ),A_VCENTER_HCENTER
						          ,1f,1f,4,(sn+1)%4);
						drawAnime(TEX_ANM_SMOKE,(int)crtBlk.m_pos.x+wys,(int)(crtBlk.m_pos.y+cameraY-45 ),A_VCENTER_HCENTER
						          ,1f,1f,4,(sn+2)%4);
					}
				}
			}
		}else{
			if(crtBlk != null) {
				crtBlk.draw();
			}
			drawTexture(TEX_FLYPAN0, (int)flypan.x, (int)(flypan.y+flyPackY), A_VCENTER_HCENTER,1f,flypanA);
		}
		
		if(mode == MODE_HOPPING){
			int sx = 360;
			int sy = 50-Util.FIT_Y;
			int h = hgt2num(hopHeight);
			bool mh = false;
			// In hopping, the record sign blinks every half second while the run is at or above
			// the record; before the start it shows the stored record.
			if(h >= getRecord(DATA_HIHOP) && playCnt%1 < 0.5f){
				mh = true;
			}else if(playState == PS_READY){
				h = getRecord(DATA_HIHOP);
				mh = true;
			}
			
			drawTexture(TEX_SGN_HOPPING, sx, sy, A_VCENTER_HCENTER,1f,1f);
			drawNumber(h*12,SIZE_L,-120,sy,false,12);
			if(mh){
				drawTexture(TEX_SGN_HISCORE,60,sy,A_CENTER,1f,1f);
			}
		}else{
			int lx = 60;
			int ly = 50-Util.FIT_Y;
			drawTexture(TEX_SGN_HEIGHT,lx,ly,A_CENTER,1f,1f);
			int h = lstTower.Count;
			if(mode == MODE_CHALLENGE){
				if(h > CLEAR_NUM[lv,0]){
					h = CLEAR_NUM[lv,0];
				}
				// Challenge shows the target after the current height, with the large strip's
				// eleventh cell between them, and the height is capped at the target.
				drawNumber(CLEAR_NUM[lv,0],SIZE_L,220,ly,false,3);
				drawAnime(TEX_NUM_L,205,ly,A_CENTER,1f,1f,11,10);
			}
			drawNumberLeft(h,SIZE_L,lx+30,ly,1f);
			
			int tx = 380;
			int ty = 50-Util.FIT_Y;
			drawTexture(TEX_SGN_LIFE,tx,ty,A_CENTER,1f,1f);
			drawNumber(life,SIZE_L,tx+50,ty,false,1);
			
			// MISS blinks every half second during a miss or a burn.
			if(playCnt%1 < 0.5f){
				if(playState == PS_MISS|| playState == PS_TIMEOVER){
					drawTexture(TEX_SGN_MISS, tx, ty, A_CENTER,1f,1f);
				}
			}
		}
		
		// Only one overlay is drawn per frame, chosen by this chain in order.
		if(playState == PS_READY) {
			// READY drops from y -200 at 1066 px/s and stops at 400 after about 0.56 s.
			float py = -200 + 1066*playCnt;
			if( py > 400){
				py = 400;
			}
			drawTexture(TEX_SGN_READY, 240, (int)py, A_VCENTER_HCENTER,1f,1f);
		}else if(startDrawCnt > 0) {
			// GO grows from scale 1 to 2.5 while it fades out over 1.5 s.
			float re = 1 + (TIME_START-startDrawCnt) * 1;
			float ra = startDrawCnt/TIME_START;
			drawTexture(TEX_SGN_START, 240, 400, A_VCENTER_HCENTER,re,ra);
		}else if(playState == PS_FREE && lstTower.Count == 0 && mode != MODE_HOPPING) {
			int py = (int)(430+(Mathf.Sin(s_updateCnt*5)*15));
			drawTexture(TEX_SGN_STARTMARK, 240, py, A_VCENTER_HCENTER,1f,1f);
		}else if(justDrawCnt > 0 && mode == MODE_HOPPING) {
			// The fit animation plays 5 frames over 0.5 s; with 0.3 s left it shows frame 2.
			int sn = (int)((TIME_JUST-justDrawCnt)/ (TIME_JUST/5));
			drawAnime(TEX_ANM_JUST, (int)flypan.x, (int)(flypan.y), A_VCENTER_HCENTER, 1f, 1f, 5, sn);
		}else if(justDrawCnt > 0 && crtBlk != null && mode != MODE_HOPPING) {
			int sn = (int)((TIME_JUST-justDrawCnt)/ (TIME_JUST/5));
			drawAnime(TEX_ANM_JUST, (int)(crtBlk.m_pos.x+crtBlk.m_offX), (int)(crtBlk.m_pos.y+24+cameraY), A_VCENTER_HCENTER, 1f, 1f, 5, sn);
			drawTexture(TEX_SGN_JUSTFIT, (int)(crtBlk.m_pos.x+crtBlk.m_offX), (int)(crtBlk.m_pos.y-32-32+cameraY), A_VCENTER_HCENTER,1f,1f);
		}else if(justDrawCnt > -0.3f && crtBlk != null && mode != MODE_HOPPING) {
			drawTexture(TEX_SGN_JUSTFIT, (int)(crtBlk.m_pos.x+crtBlk.m_offX), (int)(crtBlk.m_pos.y-32-32+cameraY), A_VCENTER_HCENTER,1f,1f);
		}else if(playState == PS_GAMEOVER){
			float ra = 1;
			// GAME OVER falls at 600 px/s from y -50 and pulses once it reaches 400.
			int py = (int)(-50+600*playCnt);
			if(py >= 400){
				py = 400;
				ra = s_updateScale;
			}
			drawTexture(TEX_SGN_GAMEOVER, SCR_W/2, py , A_VCENTER_HCENTER ,ra,1f);
		}else if(playState == PS_CLEAR && playCnt > 3){
			drawTexture(TEX_WND_BTM, SCR_W / 2, 528, A_VCENTER_HCENTER,1f,1f);
			drawTexture(TEX_SGN_BONUS, SCR_W / 2, 470, A_VCENTER_HCENTER,1f,1f);
			
			int cx = 200;
			for(int i=0;i<2;i++){
				drawTexture(TEX_CBOX, 70+(cx*i),525, A_VCENTER_HCENTER,1f,1f);
				if(isChallengeClear[i]){
					// The check frame advances 5 per second, and drawAnime clamps it at frame 4. A
					// mark whose timer has not started, still equal to TIME_CHECK, is not drawn
					// yet.
					int n2 = challengeDrawCnt[i] <= 0 ? 4 : (int)((TIME_CHECK-challengeDrawCnt[i])*5);
					if(challengeDrawCnt[i] != TIME_CHECK){
						drawAnime(TEX_ANM_CHECK, 70+(cx*i),525, A_VCENTER_HCENTER,1f,1f,5,n2);
					}
				}
				
				drawAnime(TEX_SGN_AIM, 140+(cx*i),525, A_VCENTER_HCENTER,1f,1f,7
				          ,CLEAR_NUM[lv,1+i*2]);
				if(CLEAR_NUM[lv,2+i*2] > 0){
					drawNumberLeft(CLEAR_NUM[lv,2+i*2],SIZE_S,175+(cx*i),525,1f);
				}
				
			}
			
			drawTexture(TEX_SGN_CLEAR, SCR_W/2, 240,A_VCENTER_HCENTER,s_updateScale,1f);
		}else if(isLast && crtBlk != null && crtBlk.m_updateCnt < TIME_TOPPINGWAIT && playState == PS_FREE){
			drawTexture(TEX_SGN_TOPPING, SCR_W/2, 240,A_VCENTER_HCENTER,1f,1f);
		}
		// In hopping, MISS blinks on the block after a failed hop.
		if(mode == MODE_HOPPING && playCnt%1 < 0.5f && hopInput == -1){
			drawTexture(TEX_SGN_MISS, (int)crtBlk.m_pos.x
			            , (int)(crtBlk.m_pos.y+cameraY), A_VCENTER_HCENTER, 1f, 1f);
		}
	}
	
	/// <summary>
	/// A single block, either a stacked or held piece or the topping. Callers move and steer it,
	/// and it keeps its own angle, toast time and face for drawing.
	/// </summary>
	class Blk {
		public int m_dir;
		public int m_face;
		public Vector2 m_pos;
		public float m_offX;
		public float m_updateCnt;
		public float m_angle;
		public float m_anglePow;
		public float m_toast;
		public bool m_isBestJump;
		public bool m_isRun;
		public bool m_isOnThePan;
		public bool m_isTopping;
		
		public Blk (Vector2 pos) {
			m_pos = pos;
			m_face = FACE_NORMAL;
			// Any DIR_U result is turned into DIR_D, so a block never faces up.
			m_dir = 1 + rnd(3);
			if(m_dir==DIR_U){
				m_dir = DIR_D;
			}
			m_offX = 0;
			m_angle = 0;
			m_anglePow = 0;
			m_toast = 0;
			m_isBestJump = false;
			m_isRun = false;
			m_isOnThePan = true;
			m_isTopping = false;
		}

		public void update () {
			m_updateCnt += Time.deltaTime;
			// Tilt is the angle speed integrated over time; callers reset m_angle when the block
			// settles.
			m_angle += m_anglePow * Time.deltaTime;
		}
		public void updateHopping (float pow) {
			m_updateCnt += pow * Time.deltaTime;
		}

		public void draw () {
			int px = (int)(m_pos.x+m_offX);
			int py = (int)(m_pos.y+cameraY);
			// The sheet has 5 face columns and 2 rows; DIR_D takes the second row. A burnt block
			// always uses column 0 from the burnt sheet.
			int w = (texImg[TEX_BLK].width/5);
			int h = (texImg[TEX_BLK].height/2);
			int n = w * m_face;
			int m = m_dir==DIR_D ? h : 0;
			int tl = 0;
			if(m_toast >= TIME_TOAST_L3){
				n = 0;
				tl = 3;
			}else if(m_toast >= TIME_TOAST_L2){
				tl = 2;
			}else if(m_toast >= TIME_TOAST_L1){
				tl = 1;
			}
			if(m_isTopping){
				w = TOPPING_W;
				h = TOPPING_H;
				n = TOPPING_W *(lv % 5);
				m = TOPPING_H *(lv / 5);
				// The topping blinks on and off every 0.25 s during its first TIME_TOPPINGWAIT,
				// then stays visible.
				int m2 = m_updateCnt < TIME_TOPPINGWAIT && m_updateCnt % 0.5f < 0.25f ? 0 : 1;
				drawTexture(TEX_TOPPING,px,py-20,A_VCENTER_HCENTER,1,m2,n,m,w,h);
				
			}else if(m_isBestJump){
				// A best jump plays the 6-frame spin at 20 frames per second.
				int sn = (int)(m_updateCnt*20)%6;
				drawAnime(TEX_ANM_BLK,px,py,A_VCENTER_HCENTER,1f,1f,6,sn);
			}else{
				// Only DIR_R is mirrored.
				if(m_dir == DIR_R){
					isFlipX = true;
				}
				drawTextureRotate (TEX_BLK+tl, px, py, A_VCENTER_HCENTER, 1f, 1f, n, m, w, h, m_angle);
				isFlipX = false;
			}
		}
		
		public int getToastLv(){
			int ret = 0;
			if(m_toast < TIME_TOAST_L1){
				ret = 0;
			}else if(m_toast < TIME_TOAST_L2){
				ret = 1;
			}else if(m_toast < TIME_TOAST_L3){
				ret = 2;
			}else{
				ret = 3;
			}
			return ret;
		}
	}
	
	/// <summary>
	/// A background object that moves by m_move pixels per second and draws the texture for its
	/// type, offset by cameraY.
	/// </summary>
	class Obj {
		public int m_type;
		public Vector2 m_pos;
		public Vector2 m_move;
		public float m_updateCnt;
		public bool m_isAddObj;
		
		public Obj (int type,Vector2 pos) {
			m_type = type;
			m_pos = pos;
			m_move = Vector2.zero;
			m_isAddObj = false;
		}
		
		public void update () {
			m_pos.x += m_move.x * Time.deltaTime;
			m_pos.y += m_move.y * Time.deltaTime;
			m_updateCnt += Time.deltaTime;
		}

		public void draw () {
			drawTexture(TEX_OBJ+m_type,(int)m_pos.x,(int)(m_pos.y+cameraY),A_VCENTER_HCENTER,1f,1f);

		}

	
	}
}
