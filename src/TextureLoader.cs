/*
 * Loads a texture from Resources into p_game.texImg. The j_ names are the Japanese language
 * textures: while the language record is 1 (English), their e_ twins are loaded instead.
 */
using UnityEngine;

public class TextureLoader {
	public static void Create (int tid, string filename) {
		if (filename.StartsWith("j_") && p_game.getRecord(p_game.DATA_LANG) == 1) {
			filename = "e_" + filename.Substring(2);
		}
		p_game.texImg[tid] = (Texture)Resources.Load(filename, typeof(Texture));
	}
}
