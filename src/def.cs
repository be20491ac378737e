/*
 * The sound names, each at the index of its sound id in p_game (BGM_, SE_ and JGL_ constants).
 */
public class def {
	public static readonly string[] SND_LIST = {
		"bgm_select", "bgm_title", "se_bestjump", "se_btn_cancel", "se_btn_end",
		"se_btn_help", "se_btn_hm", "se_btn_lang", "se_btn_ok", "se_gameover",
		"se_giri", "se_justfit", "se_jump", "se_on", "se_titlecall",
		"se_ready", "se_go", "se_koge", "se_ash", "bgm_game",
		"jgl_clear", "jgl_gameover", "bgm_endless", "se_ouch0", "se_ouch1",
		"se_check", "se_topping", "bgm_hopping",
	};
}
