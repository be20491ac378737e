/*
 * Models one on-screen button that reacts to a touch or to a reservation from exec(). On a press
 * it plays a sound, grows to 1.2 scale and takes the shared lock. After TIME_BTN_ANIME of summed
 * delta time it releases the lock and passes its action to p_game. The static s_lockBtn holds the
 * id of the button that is animating, and while it is set every other button ignores touches and
 * exec(). The caller is expected to run update() every tick, which shrinks the scale back toward
 * 1, and draw() to render the button.
 */
using UnityEngine;

public class Btn
{
    // action定義
    public const int BA_CHANGESCENE = 0; // シーン切り替え
    public const int BA_OPENWINDOW = 1;  // ウィンドウ表示
    public const int BA_SWITCH = 2;      // スイッチ
    public const int BA_WEBTO = 3;       // ウェブページへ遷移
    public const int BA_APPEND = 4;      // 追加シーン読み込み
    public const int BA_SPECIAL = 5;     // 特殊処理
    const float TIME_BTN_ANIME = 0.5f;   // 遷移アニメ完了時間
    /// <summary>
    /// A texture id at or below this skips drawing, but the button still takes touches.
    /// </summary>
    public const int INVISIBLE = -1; // 見えない
    /// <summary>
    /// At or below this, update() and exec() are skipped as well as drawing.
    /// </summary>
    public const int DISABLE = -2; // 見えないかつ触れられない
    // パラメーター
    public int m_btnId;   // 管理用ボタンID
    public int m_texId;   // テクスチャID
    public int m_seId;    // 効果音ID
    public int m_action;  // 動作
    public int m_posX;    // X座標
    public int m_posY;    // Y座標
    public int m_w;       // 横
    public int m_h;       // 縦
    public int m_prm;     // パラメータ
    public float m_scale;     // スケール
    /// <summary>
    /// Delta time summed since the last press; it is compared with TIME_BTN_ANIME to end the lock.
    /// </summary>
    public float m_updateCnt; // 更新カウンター
    /// <summary>
    /// Holds the last gameUpdateCnt seen, so several update() calls in one tick shrink the scale
    /// and add delta time only once.
    /// </summary>
    public float m_updateLast; // 更新カウンター管理用
    public bool m_isSwitchOn; // スイッチON？
    public bool m_isScaleAction; // スケール動作するか？
    public bool m_isExec;     // Exec処理予定

    public Btn(int texId, int seId, int posX, int posY, int action, int prm)
    {
        m_texId = texId;
        m_seId = seId;
        m_action = action;
        m_posX = posX;
        m_posY = posY;

        // An id of -1 gives a full 480 by 800 touch area; if the image is null, m_w and m_h stay
        // 0.
        if (texId == INVISIBLE)
        {
            m_w = p_game.SCR_W;
            m_h = p_game.SCR_H;
        }
        else if (p_game.gameImg(texId) != null)
        {
            m_w = p_game.gameImg(texId).width;
            m_h = p_game.gameImg(texId).height;
        }

        m_scale = 1;       // 初期スケール
        m_updateCnt = 0;   // 更新カウンター
        m_prm = prm;
        m_isSwitchOn = false;
        m_isScaleAction = true;
    }
    // ロックボタンナンバー
    public static int s_lockBtn = -1;

    // Exec予約
    public void exec()
    {
        // Blocked while disabled or while another button holds the lock; the next update() treats
        // the reservation as a touch.
        if (m_texId <= Btn.DISABLE || (s_lockBtn != -1 && s_lockBtn != m_btnId))
        {
            return;
        }
        m_isExec = true;
    }

    //初期座標で更新
    public bool update()
    {
        return update(m_posX, m_posY, m_w, m_h);
    }

    //指定座標で更新
    public bool update(int x, int y, int w, int h)
    {
        // The same gate as exec(): a disabled or locked-out button neither animates nor reports a
        // press.
        if (m_texId <= Btn.DISABLE || (s_lockBtn != -1 && s_lockBtn != m_btnId))
        {
            return false;
        }
        bool isExec = false;
        // The scale shrinks by 0.4 per unit of delta time. With a delta of 0.1 per tick, 1.2
        // becomes 1.16, then 1.12, and reaches 1.0 after 0.5 in total, the same as TIME_BTN_ANIME.
        if (m_scale > 1.0f && m_updateLast != p_game.gameUpdateCnt())
        {
            m_scale -= p_game.gameDeltaTime() * 0.4f;
            if (m_scale <= 1.0f)
            {
                m_scale = 1.0f;
            }
        }

        // ロック処理が終わってるか
        if (s_lockBtn == this.m_btnId)
        {

            if (m_updateCnt >= TIME_BTN_ANIME)
            {
                // The lock is cleared before the dispatch, so other buttons respond again from
                // their next update(). BA_SWITCH and BA_SPECIAL have no case and only end the lock
                // here.
                s_lockBtn = -1;
                switch (m_action)
                {
                    case Btn.BA_CHANGESCENE:
                        p_game.changeScene(m_prm);
                        break;
                    case Btn.BA_OPENWINDOW:
                        p_game.openWindow(m_prm);
                        break;
                    case Btn.BA_WEBTO:
                        p_game.OpenURL();
                        break;
                    case Btn.BA_APPEND:
                        p_game.changeScene(p_game.SCENE_APPEND);
                        break;
                }
            }
        }
        else
        {
            // A press takes the lock and restarts the counter and the scale. update() returns true
            // only on this tick, not when the action fires later.
            if (m_isExec || p_game.isTouchEventCenter(p_game.TOUCH_TRIGGER, x, y, w, h))
            {
                s_lockBtn = this.m_btnId;
                m_updateCnt = 0;
                m_scale = 1.2f;
                m_isExec = false;
                if (m_seId != -1)
                {
                    p_game.playSE(m_seId);
                }
                isExec = true;
                if (m_action == Btn.BA_SWITCH)
                {
                    m_isSwitchOn = !m_isSwitchOn; // スイッチオンオフ
                }
            }
        }
        // This also runs on the press tick, so that tick's delta already counts toward
        // TIME_BTN_ANIME.
        if (m_updateLast != p_game.gameUpdateCnt())
        {
            m_updateCnt += p_game.gameDeltaTime();
            m_updateLast = p_game.gameUpdateCnt();
        }
        return isExec;
    }

    // デフォルトパラメーターで表示
    public void draw()
    {
        draw(m_texId, m_posX, m_posY, m_scale);
    }
    // 拡大率指定で表示
    public void drawScale(float scale)
    {
        draw(m_texId, m_posX, m_posY, scale);
    }

    // テクスチャパス指定で切り取り
    public void drawRegion(int texId, int srcX, int srcY, int w, int h)
    {
        // Unlike draw(), this ignores m_isScaleAction and the switch state and draws the texId
        // passed in.
        if (m_texId <= Btn.INVISIBLE)
        {
            return;
        }
        p_game.drawTexture(texId, m_posX, m_posY, p_game.A_CENTER, m_scale, 1.0f, srcX, srcY, w, h);
    }

    // テクスチャ指定で描画
    public void draw(int texId, int x, int y, float scale)
    {
        if (m_texId <= Btn.INVISIBLE)
        {
            return;
        }
        if (m_isScaleAction == false)
        {
            scale = 1.0f;
        }
        if (m_isSwitchOn)
        {
            // The switched-on image is the next texture id: a button with texId 10 draws 10 when
            // off and 11 when on.
            texId++;
        }
        p_game.drawTexture(texId, x, y, p_game.A_CENTER, scale, 1.0f);
    }

}
