/*
 * Runs the boot screen: it prepares save data and the server connection, then starts a background
 * thread that loads every resource pack and data table into the shared AppData object while the UI
 * thread draws a progress scene. Init sets things up and starts that thread, which runs Run. Run
 * moves state_ from BOOT to LOAD to FINISH, or to ERROR on a failure, and calls Load, which raises
 * loadCnt_ toward loadMax_. On each frame, Update reads state_ to show an error dialog or switch
 * to the title form, then advances the animation in 50 ms steps; Draw and LoadBox paint it. The
 * loader thread writes state_, loadCnt_, loadMax_ and the airplane fields, and the UI thread reads
 * them with no locking.
 */
#region

using System;
using data;
using game;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.ad;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using system;
using Object = System.Object;
using Thread = java.lang.JThread;
using system.lineup;
using system.form;

#endregion

namespace form
{
    /// <summary>
    /// Boot form that also serves as the loader thread's body: Init passes this to a new Thread, so
    /// Run runs off the UI thread while Update and Draw run on it.
    /// </summary>
    public class BootForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// Frames per extra dot in the loading title; Draw adds one dot for every WAIT frames that
        /// frame_ passes.
        /// </summary>
        const int WAIT = 4;

        /// <summary>
        /// State while save data is checked, before loading begins; Draw shows only the connecting
        /// indicator.
        /// </summary>
        private const int STATE_BOOT = 0;

        /// <summary>
        /// State while Load runs; the progress bar, the airplane and the scrolling sea are drawn.
        /// </summary>
        private const int STATE_LOAD = 1;

        /// <summary>
        /// State after a failure in Run; Update then shows a dialog built from error_ and errLine_
        /// and closes the forms.
        /// </summary>
        private const int STATE_ERROR = 2;

        /// <summary>
        /// State set last by Run; the next Update switches the current form to the title form.
        /// </summary>
        private const int STATE_FINISH = 3;

        /// <summary>
        /// Soft-key label indexes, one row per state constant (0 to 3), read by ChangeState. Each
        /// row has two entries, both 0, so every state gets AppData.softLabels_[0] on both sides
        /// and no center or default label.
        /// </summary>
        private static readonly int[][] softLabels_ = new int[][]
                                                          {
                                                              new int[2],
                                                              new int[2],
                                                              new int[2],
                                                              new int[2]
                                                          };

        /// <summary>
        /// Process-wide list filled once by ClassLoad; because it is static, later BootForm
        /// instances find it non-null and skip the work.
        /// </summary>
        private static global::java.util.Vector classLoad_;

        /// <summary>
        /// Sprite data for the tiled background, taken from sprite 0 of resLoad_ in Init and passed
        /// to DrawSebRepeat on every frame.
        /// </summary>
        private int[] spriteBg_ = new int[12];

        /// <summary>
        /// Animation counter that wraps from 15 back to 0 and is reset to 0 by ChangeState; Draw
        /// uses it to choose how many dots follow the loading title.
        /// </summary>
        private int frame_ = 0;

        /// <summary>
        /// Free-running tick count that wraps before int.MaxValue; halved, it picks the airplane
        /// and runner animation frames.
        /// </summary>
        private int loop_ = 0;

        /// <summary>
        /// Countdown of 50 ms steps in Run's closing phase. While it is nonzero, Draw adds no dots
        /// to the title.
        /// </summary>
        private int bowWait_ = 0;

        private int bowFrame_ = 0;

        /// <summary>
        /// Total progress steps for the current load; 0 until Load sets it, which keeps the
        /// airplane still and the bar empty.
        /// </summary>
        private int loadMax_ = 0;

        /// <summary>
        /// Progress steps done so far; Load and Run raise it and the UI thread reads it for the bar
        /// and the airplane target.
        /// </summary>
        private int loadCnt_ = 0;

        private byte[] regist_ = null;

        /// <summary>
        /// Message shown in the error dialog; Run sets it just before switching to STATE_ERROR.
        /// </summary>
        private string error_ = null;

        /// <summary>
        /// Loader thread, created in Init; Run's finally block sets it back to null when the thread
        /// ends.
        /// </summary>
        private Thread th_ = null;

        /// <summary>
        /// Exception from the failing step, written to the error log and passed to SpForm.Show when
        /// the error dialog is closed with key bit 2048 held.
        /// </summary>
        private Exception e_;

        private int state_ = STATE_BOOT;

        /// <summary>
        /// When true, Draw prints the sending text over the centre of the screen.
        /// </summary>
        internal bool sending_;

        /// <summary>
        /// Progress marker set before each step of Run and Load; its last value shows in the error
        /// dialog, so it points to the step that failed.
        /// </summary>
        public int errLine_;

        private InterstitialAd interstitial_;

        /// <summary>
        /// Post-load display choice made in Run: -1 none (first boot), 0 interstitial ad, 1 lineup
        /// form.
        /// </summary>
        private int adType_;

        /// <summary>
        /// Horizontal offset of the scrolling sea, raised by 5 per tick in LOAD and FINISH.
        /// </summary>
        private int scroll_ = 0;

        /// <summary>
        /// Airplane x offset inside the scene box; ChangeState resets it to -20 when loading
        /// starts, so the airplane enters from the left edge.
        /// </summary>
        private int airplaneX_ = 0;

        /// <summary>
        /// Airplane height above its shadow; it grows only once airplaneFly_ is set, and LoadBox
        /// fades the shadow as it rises.
        /// </summary>
        private int airplaneH_ = 0;

        private int airplaneSpeed_ = 0;

        /// <summary>
        /// Set by Run when loading is done; after that, _update moves the airplane right by 13 per
        /// tick and climbs it instead of following progress.
        /// </summary>
        private bool airplaneFly_ = false;

        private int airplaneFlyFrame_ = 0;

        /// <summary>
        /// X offset of the second sprite in the scene; it creeps right by 1 per tick up to 20 while
        /// behind the airplane target.
        /// </summary>
        private int minakoX_ = 0;

        /// <summary>
        /// Clock time already turned into 50 ms ticks; Update moves it forward only by whole ticks,
        /// so any remainder carries over.
        /// </summary>
        private long oldUpdateTime_ = 0;

        /// <summary>
        /// Set by InitApp on a fresh install; Run then shows no ad after loading.
        /// </summary>
        private bool firstBoot_ = false;

        /// <summary>
        /// Set by the loader thread and cleared by Draw after it times 1000 draws of one sprite
        /// into benchScore_.
        /// </summary>
        private bool benchNow_ = false;

        private int benchScore_ = 0;

        private int count;

        /// <summary>
        /// Passes 0 to the MyFormBase constructor.
        /// </summary>
        public BootForm() : base(0)
        {
        }

        public override String ToString()
        {
            // Gives the state number, for example "BootForm:1" while loading.
            return "BootForm:" + state_;
        }

        /// <summary>
        /// Prepares save data, the server service, input timing and the loading-scene resources,
        /// then starts the loader thread. The scene packs are loaded before the thread starts
        /// because Draw needs resLoad_ from its first frame.
        /// </summary>
        public override bool Init()
        {
            // The base class must initialise first, because the rest of this method uses apdat_
            // and canvas_.
            base.Init();

            // アプリ初期化   
            if (!apdat_.LoadSystem())
            {
                // LoadSystem returns false when no system save can be loaded. InitApp then creates
                // the record store and default save data, so sysSave_ is ready before the next
                // line reads bins[2].
                InitApp();
            }

            // サーバエンジンに初期化指示
            var se = KairoService.GetInstance();
            // Sets up the shared service with 108, a host name, an address and the stored bytes in
            // sysSave_.bins[2]. Run later calls Start on the same instance.
            se.Init(108, "service.example", "203.0.113.10", apdat_.sysSave_.bins[2],
                    (byte) 2, false);
            // Each call sets three byte levels for one named server API; gift, lineup, gamedata,
            // get_my_ranking and ranking use 1 as the middle level, and every other listed API
            // uses 2 for all three.
            se.SetLogLevel("login", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("time", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("gift", (byte) 2, (byte) 1, (byte) 2);
            se.SetLogLevel("lineup", (byte) 2, (byte) 1, (byte) 2);
            se.SetLogLevel("gamedata", (byte) 2, (byte) 1, (byte) 2);
            se.SetLogLevel("regist_market_purchase", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("regist_score", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("get_score", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("get_my_ranking", (byte) 2, (byte) 1, (byte) 2);
            se.SetLogLevel("ranking", (byte) 2, (byte) 1, (byte) 2);
            se.SetLogLevel("counter", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("user_counter", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("friend_apply", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("friend_approve", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("friend_get", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("friend_random", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("friend_refuse", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("friend_search", (byte) 2, (byte) 2, (byte) 2);
            se.SetLogLevel("regist_friend", (byte) 2, (byte) 2, (byte) 2);

            // Key repeat and double-press intervals for every form that reads canvas_ after this
            // one.
            canvas_.SetKeyRepeatInterval(10);
            canvas_.SetKeyDoubleInterval(4);

            // resLoad_ holds the loading-scene sprites: background, box, sea, airplane and runner.
            // Finish disposes it. resConnect_ is read from connect.dat right after it.
            apdat_.resLoad_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resLoad_.Load(Storage.Read(3, false, "load.dat"));
            apdat_.resConnect_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resConnect_.Load(Storage.Read(3, false, "connect.dat"));
            // Keeps sprite 0 of pack 0 as the tile pattern that SmartBeginPaint repeats over the
            // whole screen.
            spriteBg_ = Util.ArrayCopy(apdat_.resLoad_.seb[0].GetSprite(0, 0));

            loop_ = 0;
            bowWait_ = 0;
            bowFrame_ = 0;
            // Sets state_ to BOOT and resets frame_ and the soft keys before the thread starts, so
            // Run sees STATE_BOOT on entry.
            ChangeState(STATE_BOOT);
            error_ = null;
            regist_ = null;
            // The thread runs Run on this form; nothing after Start may rely on loading having
            // begun.
            th_ = new Thread(this);
            th_.Start();

            // Starting point for Update's 50 ms tick count; without it the first Update would see
            // a huge gap and run the 20-step maximum.
            oldUpdateTime_ = JSystem.CurrentTimeMillis();
            return true;
        }

        /// <summary>
        /// Called once per frame on the UI thread. It handles the debug toggle, reacts to states
        /// set by the loader thread, then runs _update once for each whole 50 ms that has passed.
        /// </summary>
        public override bool Update()
        {
            base.Update();

            // A pulse on key 2 turns the debug overlay on or off.
            if (canvas_.CheckKeyPulse(2))
            {
                Config.SHOW_DEBUG = !Config.SHOW_DEBUG;
            }

            // STATE_ERROR is set by the loader thread. This branch builds and shows the dialog,
            // then either opens SpForm with the stored exception or removes every form, which ends
            // the boot flow.
            if (state_ == STATE_ERROR)
            {
                // ダイアログでstateが非同期で更新されてるので、ここでチェックしてダイアログの表示
                if (dialog_ != null)
                {
                    if ((canvas_.GetKeypadState() & 2048) != 0)
                    {
                        AppData.GetInstance().AddErrorLog("ｴﾗｰｺｰﾄﾞ:" + errLine_ + "\n");
                        AppData.GetInstance().AddErrorLog("e:" + e_ + '\n');
                        return SpForm.Show(e_);
                    }
                    return formMan_.RemoveAllForms();
                }

                // Appends errLine_ to the message, for example "...\nｴﾗｰｺｰﾄﾞ(19)" when loading
                // failed before its first step finished.
                String err = error_ + "\nｴﾗｰｺｰﾄﾞ(" + errLine_ + ")";
                // 改行する
                err = StringUtil.Replace(err, "<br>", "\n");
                // An HTTP error code of -1 selects dialog type 3; a return value of 4 from it
                // opens Config.URL_SITE in the browser. Any other code gets a plain type-0 dialog.
                if (Http.GetErrorCode() == -1)
                {
                    Dialog dialog = new Dialog(3, "ｴﾗｰ");
                    dialog.SetText(err);
                    if (dialog.Show() == 4)
                    {
                        Canvas.OpenBrowser(Config.URL_SITE);
                    }
                }
                else
                {
                    Dialog dialog = new Dialog(0, "ｴﾗｰ");
                    dialog.SetText(err);
                    dialog.Show();

                    // Holding key bit 2048 while the dialog closes logs errLine_ and e_ and shows
                    // the exception in SpForm instead of closing every form.
                    if ((canvas_.GetKeypadState() & 2048) != 0)
                    {
                        AppData.GetInstance().AddErrorLog("ｴﾗｰｺｰﾄﾞ:" + errLine_ + "\n");
                        AppData.GetInstance().AddErrorLog("e:" + e_ + '\n');
                        return SpForm.Show(e_);
                    }
                }

                return formMan_.RemoveAllForms();
            }
            else if (state_ == STATE_FINISH)
            {
                // FINISH is set by Run after its final wait, so the title form takes over on the
                // first frame after the thread finishes.
                formMan_.ChangeCurrentForm(apdat_.frmTitle_);
            }

            formMan_.SetTargetFps(120); // 管理系なので60fps以下にならないようにする
            // Works out whole 50 ms ticks since the last step, so animation speed does not depend
            // on frame rate. Example: 130 ms gives 2 ticks, oldUpdateTime_ moves 100 ms and 30 ms
            // carries to the next frame.
            int ofsMsec = (int) (JSystem.CurrentTimeMillis() - oldUpdateTime_);
            int ofsFrame = ofsMsec / 50;
            oldUpdateTime_ += ofsFrame * 50;
            // The cap applies after the clock has already moved, so a long stall drops the extra
            // time: 2000 ms gives 40 ticks, the clock moves 2000 ms and only 20 ticks run.
            if (ofsFrame > 20) ofsFrame = 20;

            for (int i = 0; i < ofsFrame; i++)
            {
                _update();
            }

            return true;
        }

        /// <summary>
        /// One 50 ms animation tick: it advances frame_ and loop_ and, in LOAD or FINISH, moves the
        /// airplane, the second sprite and the sea. Always returns true.
        /// </summary>
        public bool _update()
        {
            frame_ = (frame_ + 1) % 16;
            loop_ = (loop_ + 1) % int.MaxValue;

            // 飛行機
            if (state_ == STATE_LOAD || state_ == STATE_FINISH)
            {
                // Once Run sets airplaneFly_, the airplane leaves right at 13 per tick and
                // airplaneH_ rises by an easing value taken from airplaneFlyFrame_, so the climb
                // changes frame by frame.
                if (airplaneFly_)
                {
                    airplaneX_ += 13;
                    airplaneH_ += Graph.Easing(1, 3, 3, airplaneFlyFrame_, Graph.LINEAR);
                    airplaneFlyFrame_++;
                }
                else if (loadMax_ > 0)
                {
                    // Target x for the airplane, eased from 0 to 140 as loadCnt_ goes from 0 to
                    // loadMax_, so the airplane follows load progress across the box.
                    int targetX = Graph.Easing(0, 140, loadMax_, loadCnt_, Graph.LINEAR);

                    if (airplaneX_ < targetX)
                    {
                        // Closes a fifth of the gap each tick, held between 1 and 5. Example:
                        // target 70 at x 10 gives 60/5 = 12, cut to 5; target 12 at x 10 gives 0,
                        // raised to 1 so the airplane still reaches the target.
                        airplaneSpeed_ = (targetX - airplaneX_) / 5;
                        if (airplaneSpeed_ <= 0)
                        {
                            airplaneSpeed_ = 1;
                        }

                        if (airplaneSpeed_ >= 5)
                        {
                            airplaneSpeed_ = 5;
                        }

                        airplaneX_ += airplaneSpeed_;
                    }

                    // Moves one pixel per tick and stops at 20, or sooner if the airplane target
                    // is still below it.
                    if (minakoX_ < targetX && minakoX_ < 20)
                    {
                        minakoX_ += 1;
                    }
                }

                scroll_ += 5;
            }

            return true;
        }

        /// <summary>
        /// Tiles the background over the whole game area, then sets the origin so a 240x240 area is
        /// centred. Example: a 320x480 game area gives origin (40, 120). Draw and LoadBox use
        /// coordinates in that area, and Draw clears the origin at the end.
        /// </summary>
        public void SmartBeginPaint(Graphics g)
        {
            apdat_.DrawSebRepeat(g, apdat_.resLoad_, 0, 0, spriteBg_, 0, view_.GetGameWidth(), view_.GetGameHeight());
            g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2);
        }

        // 描画
        public override void Draw(Graphics g)
        {
            base.Draw(g);
            SmartBeginPaint(g);
            // Sprite 1 of the loading pack, drawn in every state at the bottom centre of the
            // 240x240 area.
            apdat_.resLoad_.DrawSeb(g, 120, 228, 1);

            // A failure in the state-specific part is caught here, so the benchmark, the overlay
            // and the origin reset below still run that frame.
            try
            {
                if (state_ == STATE_BOOT)
                {
                    // ロゴ
                    apdat_.DrawConnecting(g, 120, 120);
                }
                else if (state_ == STATE_LOAD)
                {
                    string title = "应用启动中";

                    // One dot per full WAIT frames that frame_ passes, and none during the closing
                    // wait. frame_ 0 to 4 gives no dots, 5 to 8 one, 9 to 12 two, 13 to 15 three.
                    for (int i = WAIT; i < frame_ && bowWait_ == 0; i += WAIT)
                    {
                        title += ".";
                    }

                    LoadBox(g, title, loadCnt_, loadMax_);
                }
            }
            catch (Exception e)
            {
            }

            // Runs once after Run sets benchNow_: it times 1000 draws of sprite 2 and stores the
            // milliseconds, then clears the flag so the next frame draws normally.
            if (benchNow_)
            {
                long timeStart = JSystem.CurrentTimeMillis();
                for (int i = 0; i < 1000; i++)
                {
                    apdat_.resLoad_.DrawSeb(g, 241, 0, 2);
                }
                benchScore_ = (int) (JSystem.CurrentTimeMillis() - timeStart);
                benchNow_ = false;
            }

            if (sending_)
            {
                g.SetColor(255, 255, 255);
                g.DrawString("发送中…", 120, 120, 2);
            }

            g.SetOrigin(0, 0);
        }

        /// <summary>
        /// Returning to this form only calls the base class.
        /// </summary>
        public override bool Resume()
        {
            base.Resume();
            return true;
        }

        /// <summary>
        /// Frees only the loading-scene pack; every pack that Load put in apdat_ stays for the
        /// forms that follow.
        /// </summary>
        public override bool Finish()
        {
            base.Finish();
            if (apdat_.resLoad_ != null)
            {
                apdat_.resLoad_.Dispose();
            }

            apdat_.resLoad_ = null;
            return true;
        }

        /// <summary>
        /// Draws the scene box with the sea, airplane, shadow and runner, then a five-line progress
        /// bar of cnt/num over 80 px, and the title in str. It draws nothing while another form is
        /// active above this one.
        /// </summary>
        public void LoadBox(Graphics g, string str, int cnt, int num)
        {
            // Active() is false while a pushed form, such as the notice or lineup form, is in
            // front; the scene is then hidden.
            if (!Active()) return;
            g.SetSharpnessEnable(true, 1, 48, 48);
            int width = 80;
            int x = 30;
            int y = 60;
            int boxColor = 0;
            // The scene is drawn only while booting or loading; any other state falls back to the
            // connecting indicator.
            if (state_ == STATE_LOAD || state_ == STATE_BOOT)
            {
                apdat_.resLoad_.DrawSeb(g, x, y, 2);

                // Entry 4 of the sea sprite's data is used as the tile step.
                int seaWidth = apdat_.resLoad_.seb[10].GetSprite(0, 0)[4];

                int clipWidth = 172;
                // Clips to the 172 px inside the box so tiles that start left of the box or run
                // past it are cut at the edges.
                g.SetClip(x + 4, 0, clipWidth, 240);
                // Begins left of the box by the scroll offset modulo the tile step, then steps
                // right until the clip ends. Example: step 64, scroll 150 gives -22, then 42, 106
                // and 170, so four tiles.
                for (int sx = -scroll_ % seaWidth; sx < clipWidth; sx += seaWidth)
                {
                    apdat_.resLoad_.DrawSeb(g, x + 4 + sx, y + 4, 10);
                }

                if (state_ == STATE_LOAD)
                {
                    // Alternates 0 and 1 every two ticks, to pick the propeller frame and bob the
                    // sprite drawn over the airplane by one pixel.
                    int frameNum = (loop_ / 2) % 2;
                    int ax = x + 4 + airplaneX_;
                    int ay = y + 64 + 3;
                    // Shadow strength eases from 128 at height 0 to 0 at height 40. SetRenderMode
                    // gets that value and 255 minus it, so the shadow fades as the airplane
                    // climbs.
                    int altshadow = Graph.Easing(128, 0, 40, airplaneH_, Graph.LINEAR);
                    g.SetRenderMode(1, altshadow, 255 - altshadow);
                    apdat_.resLoad_.DrawSeb(g, ax, ay, 3, 0);
                    g.SetRenderMode();
                    apdat_.resLoad_.DrawSeb(g, ax, ay - airplaneH_, 3, 1 + frameNum);
                    apdat_.resLoad_.DrawSeb(g, ax, ay - airplaneH_ + frameNum, 12, airplaneFly_ ? 1 : 0);

                    // Frame 3 once the airplane takes off; before that it cycles 0, 1, 2 every two
                    // ticks.
                    frameNum = airplaneFly_ ? 3 : (loop_ / 2) % 3;
                    apdat_.resLoad_.DrawSeb(g, x + 4 + minakoX_, y + 84, 11, frameNum);
                }

                g.ClearClip();

                boxColor = Graphics.GetColorOfRGB(3, 5, 10);
            }
            else
            {
                // state_ can be changed by the loader thread between Draw's check and this point;
                // in that case the connecting indicator is drawn at the screen centre.
                apdat_.DrawConnecting(g, view_.GetGameWidth() / 2, view_.GetGameHeight() / 2);
                boxColor = Graphics.GetColorOfRGB(254, 254, 254);
            }

            if (str != null)
            {
                // With num 0 no bar is drawn, which also avoids dividing by zero. Example: cnt 19
                // of num 38 fills 19*80/38 = 40 px.
                if (num > 0)
                {
                    int fillWidth = cnt * width / num;
                    // Five stacked fills of six rows in all, 12 px in and 23 px down from the box
                    // corner.
                    int left = x + 12;
                    int top = y + 23;
                    g.SetColor(255, 25, 48);
                    g.FillRect(left, top, fillWidth, 1);
                    top++;
                    g.SetColor(255, 148, 148);
                    g.FillRect(left, top, fillWidth, 1);
                    top++;
                    g.SetColor(255, 89, 100);
                    g.FillRect(left, top, fillWidth, 1);
                    top++;
                    g.SetColor(255, 25, 48);
                    g.FillRect(left, top, fillWidth, 2);
                    top += 2;
                    g.SetColor(255, 60, 122);
                    g.FillRect(left, top, fillWidth, 1);
                    top++;
                }

                g.SetColor(boxColor); // ﾀｲﾄﾙ
                g.DrawString(str, x + 12, y + 8);
            }

            g.SetSharpnessEnable(false);
        }

        /// <summary>
        /// Sets the soft keys from the state's row in softLabels_, then the state itself, and
        /// resets frame_ so the dot cycle starts over. Called from both threads.
        /// </summary>
        private void ChangeState(int state)
        {
            int[] soft = softLabels_[state];
            // A row of length 2 has no center or default label, so both stay null for every state
            // in softLabels_.
            String center = 2 == soft.Length || soft[2] == -1 ? null : AppData.softLabels_[soft[2]];
            String def = 3 >= soft.Length || soft[3] == -1 ? null : AppData.softLabels_[soft[3]];
            SetSoftLabel(AppData.softLabels_[soft[0]], AppData.softLabels_[soft[1]], center, def);
            state_ = state;
            frame_ = 0;

            // Entering LOAD puts the airplane just off the left edge at height 0, stops any flight
            // and rewinds the second sprite and the sea.
            if (state == STATE_LOAD)
            {
                airplaneX_ = -20;
                airplaneH_ = 0;
                airplaneFly_ = false;
                minakoX_ = 0;
                scroll_ = 0;
            }
        }

        /// <summary>
        /// First-install setup: creates the record store and its records, sets firstBoot_, and
        /// writes default system save data. In debug builds it then copies values from a bundled
        /// save file into sysSave_.
        /// </summary>
        private void InitApp()
        {
            // レコードストア作成
            RecordStore.CreateRecordStore();
            RecordStore recordSore = null;

            try
            {
                recordSore = RecordStore.OpenRecordStore(0);
                // A fixed 4096-byte first record, then two records that split the space still free
                // after record overhead. Example: 10000 bytes free gives two records of 5000.
                recordSore.AddRecord(4096);
                int available = recordSore.GetSizeAvailable() - RecordStore.GetRecordInfoSize();
                if (Config.PRINT)
                    Log.Info("存档领域:" + available + "byte (" + (available / 1024) + "." + (available % 1024 * 100 / 1024) + "kb)", null);
                // ﾌﾙにしたはずが矛盾ｴﾗｰする
                recordSore.AddRecord(available / 2);
                recordSore.AddRecord(available / 2);
            }
            finally
            {
                // Closes the store even if AddRecord throws; that exception still leaves InitApp
                // and Init.
                if (recordSore != null)
                {
                    recordSore.CloseRecordStore();
                }
                recordSore = null;
            }

            firstBoot_ = true;
            // Fills default system save values and writes them, so the later LoadSystem calls and
            // Run's reads of sysSave_ have data.
            apdat_.InitSystemSaveData();
            apdat_.SaveSystem();

            if (Config.DEBUG)
            {
                try
                {
                    // Debug only: writes the bundled save.bin as record 1 of store 0 and copies
                    // three of its values into sysSave_. Any exception here is ignored.
                    byte[] data = Storage.Read(3, false, "save.bin");
                    RecordStore.WriteRecord(0, 1, data);
                    SecureProperty sp = new SecureProperty(AppData.defSaveP_,
                                                            AppData.defSaveI_,
                                                            AppData.defSaveL_,
                                                            AppData.defSaveS_,
                                                            AppData.defSaveB_);
                    sp.Load(data);
                    // Packs three ints as decimal digit pairs, so 1, 2 and 3 become 10203. Each
                    // part must be below 100 to stay apart.
                    apdat_.sysSave_.ints[6] = (SecureInt)((int)sp.ints[0] * 100 * 100 + (int)sp.ints[1] * 100 + (int)sp.ints[2]);
                    apdat_.sysSave_.strs[2] = (SecureString) JString.ValueOf((long) sp.lngs[1]);
                    apdat_.sysSave_.strs[1] = sp.strs[0];
                    apdat_.SaveSystem();
                }
                catch (Exception e)
                {
                }
            }
        }

        // ここから読込ｽﾚｯﾄﾞ
        public void Run()
        {
            loadMax_ = 0;
            loadCnt_ = 0;

            // Short pause before any work, so the BOOT screen is drawn for a while first.
            Thread.Sleep(500);
            errLine_ = 0;

            errLine_ = 1;

            try
            {
                if (state_ == STATE_BOOT)
                {
                    try
                    {
                        errLine_ = 5;

                        // Raises the stored value in ints[0] to at least 108 and saves only if it
                        // was lower.
                        if ((int)apdat_.sysSave_.ints[0] < 108)
                        {
                            apdat_.sysSave_.ints[0] = (SecureInt)108;
                            apdat_.SaveSystem();
                        }

                        errLine_ = 6;

                        // Decrements the counter in ints[5] on every boot and saves it; the LOAD
                        // step compares it with 1 to choose whether Load adds one progress step.
                        apdat_.sysSave_.ints[5]--;

                        apdat_.SaveSystem();

                        errLine_ = 7;

                        errLine_ = 8;
                        // The state changes here on the loader thread; Update and Draw switch to
                        // the loading scene on their next frame.
                        ChangeState(STATE_LOAD);

                        errLine_ = 9;
                    }
                    catch (Exception e2)
                    {
                        if (Config.PRINT)
                            Log.Info(e2);
                        e_ = e2;
                        error_ = "读取失败。";
                        ChangeState(STATE_ERROR);
                        return;
                    }
                }

                errLine_ = 14;
                if (state_ == STATE_LOAD)
                {
                    try
                    {
                        errLine_ = 19;
                        int extra = 0;
                        // When registration is enabled and the ints[5] counter minus 1 is 0 or
                        // less, Load gets one more progress step: loadMax_ becomes 39 instead of
                        // 38.
                        if (Config.REGIST_ENABLE && (int)apdat_.sysSave_.ints[5] - 1 <= 0)
                        {
                            extra = 1;
                        }

                        errLine_ = 20;

                        // Draw runs the 1000-draw timing on its next frame; the 100 ms pause gives
                        // it time to happen before loading takes the CPU.
                        benchNow_ = true;
                        if (benchNow_)
                        {
                            Thread.Sleep(100);
                        }

                        // No ad on a fresh install. Otherwise an interstitial is started loading
                        // now, so it can load during Load, when ints[20] is 0 or Util.Random(3) is
                        // nonzero; in every other case the lineup form is used.
                        if (firstBoot_)
                        {
                            adType_ = -1;
                        }
                        else
                        {
                            if ((int) apdat_.sysSave_.ints[20] == 0 || Util.Random(3) != 0)
                            {
                                interstitial_ = new InterstitialAd();
                                interstitial_.SetAdUnitId("ca-app-pub-0000000000000000/0000000000");
                                interstitial_.Load();
                                adType_ = 0;
                            }
                            else
                            {
                                adType_ = 1;
                            }
                        }

                        // Passes 1 or 2, so loadMax_ is 38 or 39; the extra increment after it
                        // counts the closing step.
                        Load(extra + 1);
                        loadCnt_++;

                        errLine_ = 21;
                    }
                    catch (Exception e2)
                    {
                        if (Config.PRINT) 
                            Log.Info(e2);

                        e_ = e2;

                        Log.Info("" + e_, null);

                        error_ = "读取失败。";

                        // After a load failure the resource files are fetched again before the
                        // error state is shown. A failure of that fetch is only logged, so the
                        // original error message stays.
                        try
                        {
                            apdat_.ResourceReDownload();
                        }
                        catch (Exception e)
                        {
                            if (Config.PRINT) Log.Info(e);
                        }

                        ChangeState(STATE_ERROR);
                        return;
                    }
                }

                // While ints[24] is 0, the notice form is pushed and this thread polls every 10 ms
                // until the boot form is active again, that is, until the notice is closed.
                if ((int) apdat_.sysSave_.ints[24] == 0)
                {
                    Push(new SubForm(SubForm.ID_NOTICE));
                    while (!Active())
                    {
                        try
                        {
                            Thread.Sleep(10);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }

                errLine_ = 22;
                /* 通信 */
                try
                {
                    // Starts the server session. If every form was removed meanwhile, for example
                    // by the error path, the thread returns without setting FINISH. A failure here
                    // uses the HTTP error text as the message.
                    KairoService.GetInstance().Start();

                    if (formMan_.GetFormsNum() == 0) return;

                    errLine_ = 26;
                }
                catch (Exception e2)
                {
                    if (Config.PRINT) 
                        Log.Info(e2);
                    e_ = e2;
                    error_ = Http.GetErrorText();
                    ChangeState(STATE_ERROR);
                    return;
                }

                errLine_ = 27;

                if (adType_ == 0)
                {
                    if (interstitial_ != null)
                    {
                        try
                        {
                            // Busy-waits at 10 ms steps until the interstitial leaves its loading
                            // state, then shows it. ints[20] is set to 1 and saved only when Show
                            // returns without throwing; any failure skips the ad and the finally
                            // block still disposes it.
                            while (interstitial_.GetState() == InterstitialAd.State.Loading)
                            {
                                Thread.Sleep(10);
                            }

                            interstitial_.Show();

                            apdat_.sysSave_.ints[20] = (SecureInt) 1;
                            apdat_.SaveSystem();
                        }
                        catch (Exception e)
                        {
                        }
                        finally
                        {
                            if (interstitial_ != null)
                            {
                                interstitial_.Dispose();
                            }

                            interstitial_ = null;
                        }
                    }
                }
                else if (adType_ == 1)
                {
                    // Lineup path: starts the lineup service and, if it has something to show,
                    // pushes the form and waits in 10 ms steps until it is no longer usable, then
                    // another 500 ms before the flight.
                    var ml = MyLineup.GetInstance();
                    ml.Start();

                    if (ml.CheckShowableLineup())
                    {
                        LineupForm form = new LineupForm(0);
                        Push(form);

                        while (form.CheckUsable())
                        {
                            try
                            {
                                Thread.Sleep(10);
                            }
                            catch (Exception e)
                            {
                            }
                        }

                        try
                        {
                            Thread.Sleep(500);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }

                /* 遷移 */
                try
                {
                    // Starts the take-off animation and a countdown of 15 steps of 50 ms, about
                    // 750 ms, which the select key can cut short.
                    airplaneFly_ = true;
                    airplaneFlyFrame_ = 0;
                    bowWait_ = 15;
                    bowFrame_ = 0;
                }
                catch (Exception e)
                {
                    bowWait_ = 0;
                }

                errLine_ = 28;

                // Counts down on the loader thread while _update moves the airplane on the UI
                // thread; bowWait_ above 0 also hides the title dots.
                while (bowWait_ > 0)
                {
                    try
                    {
                        Thread.Sleep(50);
                    }
                    catch (System.Threading.ThreadAbortException e)
                    {
                    }

                    bowWait_--;
                    bowFrame_++;

                    if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
                    {
                        bowWait_ = 0;
                    }
                }

                errLine_ = 29;
                // Update sees FINISH on its next frame and changes to the title form.
                ChangeState(STATE_FINISH);

                errLine_ = 30;
            }
            finally
            {
                // Runs on success, early return or exception, so th_ always ends null when the
                // thread exits.
                th_ = null;
            }
        }

        /// <summary>
        /// Loads every resource pack and data table into apdat_ in a fixed order. It raises
        /// loadCnt_ after each group for the progress bar and sets errLine_ (200 to 256) before
        /// each group, so an error points to the step. Later steps read earlier results: tables are
        /// built from loaded data, and pictographs need the common, hangar and game packs. Any
        /// exception leaves the method and Run turns it into the error state.
        /// </summary>
        public void Load(int loadMaxPlus)
        {
            errLine_ = 200;
            JarInflater jar = null;

            // 33 + loadMaxPlus + 4, so 38 or 39 for the values Run passes.
            loadMax_ = 33 + loadMaxPlus + 4;
            loadCnt_ = 0;

            errLine_ = 201;

            errLine_ = 202;
            // Limit on decoded source image size, set before any pack with images is loaded.
            Image.SetSourceImageMaxPixels(1152000);

            errLine_ = 203;

            // Each pack follows the same pattern: dispose any earlier instance, make a new
            // ResourceManager with record-name bits 0, and load it from a record of store 1. The
            // record number picks the pack.
            if (apdat_.resCom_ != null)
                apdat_.resCom_.Dispose();

            apdat_.resCom_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resCom_.Load(RecordStore.ReadRecord(1, 1));
            loadCnt_ += 1;

            errLine_ = 204;

            if (apdat_.resBody_ != null)
                apdat_.resBody_.Dispose();

            apdat_.resBody_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resBody_.Load(RecordStore.ReadRecord(1, 16));
            // One head height per body shape. Among sprites whose entry 1 is 0, the last one's
            // entry 7, negated, is stored. A shape with no such sprite keeps 0.
            apdat_.bodyHeadHeight_ = new int[apdat_.resBody_.seb.Length];

            for (int i = 0; i < apdat_.bodyHeadHeight_.Length; i++)
            {
                int[][] sprites = apdat_.resBody_.seb[i].GetSprites(0);

                for (int j = 0; j < sprites.Length; j++)
                {
                    if (sprites[j][1] != 0) continue; // まばたきしない
                    apdat_.bodyHeadHeight_[i] = -sprites[j][7];
                }
            }

            loadCnt_ += 1;

            errLine_ = 205;

            if (apdat_.resHead_ != null)
                apdat_.resHead_.Dispose();

            apdat_.resHead_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resHead_.Load(RecordStore.ReadRecord(1, 17));
            loadCnt_ += 1;

            errLine_ = 206;

            if (apdat_.resResident_ != null)
                apdat_.resResident_.Dispose();

            apdat_.resResident_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resResident_.Load(RecordStore.ReadRecord(1, 2));
            loadCnt_ += 1;

            errLine_ = 207;
            if (apdat_.resSound_ != null)
                apdat_.resSound_.Dispose();

            // The sound pack is loaded by file name instead of from a record, and without the
            // record-name bits setting.
            apdat_.resSound_ = new ResourceManager();
            apdat_.resSound_.Load(AppData.RSFILENAMESS[1][26]);

            errLine_ = 208;
            // Sound type and looping are set on the UI thread. Sounds listed in AppData.BGM get
            // type 0 and loop forever. Others get type 1 and do not loop, except sound 29. Sounds
            // 13 and 12 then loop whatever their type.
            IApplication.GetCurrentApp().RunOnUiThread(
                () =>
                {
                    for (int i = 0; i < apdat_.resSound_.sound.Length; i++)
                    {
                        int idx = Util.Search(AppData.BGM, i, 0, -1);

                        if (idx == -1)
                        {
                            apdat_.resSound_.sound[i].SetSoundType(1);
                            if (i == 29)
                            {
                                apdat_.resSound_.sound[i].SetLoop(-1);
                            }
                        }
                        else
                        {
                            apdat_.resSound_.sound[i].SetSoundType(0);
                            apdat_.resSound_.sound[i].SetLoop(-1);
                        }
                    }

                    errLine_ = 209;
                    apdat_.resSound_.sound[13].SetLoop(-1);
                    apdat_.resSound_.sound[12].SetLoop(-1);
                }, true);
            loadCnt_ += 1;

            errLine_ = 210;

            if (apdat_.resTitle_ != null)
                apdat_.resTitle_.Dispose();

            apdat_.resTitle_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resTitle_.Load(RecordStore.ReadRecord(1, 20));
            loadCnt_ += 1;

            errLine_ = 211;

            if (apdat_.resDeco_ != null)
                apdat_.resDeco_.Dispose();

            apdat_.resDeco_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resDeco_.Load(RecordStore.ReadRecord(1, 9));
            loadCnt_ += 1;

            errLine_ = 212;

            if (apdat_.resGame_ != null)
                apdat_.resGame_.Dispose();

            apdat_.resGame_ = new ResourceManager().SetRecordNameBits(0);
            // resGame_ and resBilling_ are loaded together and count as a single progress step.
            apdat_.resGame_.Load(RecordStore.ReadRecord(1, 11));

            if (apdat_.resBilling_ != null)
                apdat_.resBilling_.Dispose();

            apdat_.resBilling_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resBilling_.Load(RecordStore.ReadRecord(1, 25));
            loadCnt_ += 1;

            errLine_ = 213;

            if (apdat_.resPub_ != null)
                apdat_.resPub_.Dispose();

            apdat_.resPub_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resPub_.Load(RecordStore.ReadRecord(1, 14));
            loadCnt_ += 1;

            errLine_ = 214;

            if (apdat_.resHangar_ != null)
                apdat_.resHangar_.Dispose();

            apdat_.resHangar_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resHangar_.Load(RecordStore.ReadRecord(1, 12));
            loadCnt_ += 1;

            errLine_ = 215;

            if (apdat_.resBattle_ != null)
                apdat_.resBattle_.Dispose();

            apdat_.resBattle_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resBattle_.Load(RecordStore.ReadRecord(1, 10));
            loadCnt_ += 1;

            errLine_ = 216;

            if (apdat_.resField_ != null)
                apdat_.resField_.Dispose();

            apdat_.resField_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resField_.Load(RecordStore.ReadRecord(1, 18));
            loadCnt_ += 1;

            errLine_ = 217;

            if (apdat_.resMapChip_ != null)
                apdat_.resMapChip_.Dispose();

            apdat_.resMapChip_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resMapChip_.Load(RecordStore.ReadRecord(1, 8));
            loadCnt_ += 1;

            errLine_ = 218;

            if (apdat_.resStage_ != null)
                apdat_.resStage_.Dispose();

            try
            {
                // The stage archive comes from record 4 and is read as a jar. Only the image file
                // list is taken from it. stageImages_ and resStage_.img are made the same length
                // but left empty for later loading by index.
                jar = new JarInflater(RecordStore.ReadRecord(1, 4));
                apdat_.resStage_ = new ResourceManager("", null, null, null, null, null, null);
                apdat_.resStage_.Load(jar);

                String[] list = Util.AdjustIndexedFileList(
                        StringUtil.LoadStringArray(jar, "img.inf", true));
                apdat_.stageImageFiles_ = new String[list.Length];
                apdat_.stageImages_ = new Image[list.Length];

                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i] != null)
                    {
                        apdat_.stageImageFiles_[i] = Util.GetFileName(list[i]);
                    }
                }

                apdat_.resStage_.img = new Image[list.Length];
            }
            finally
            {
                // The finally block closes each archive on success or failure and clears jar, so
                // the next block starts from null.
                if (jar != null) jar.Close();
                jar = null;
            }

            loadCnt_ += 1;

            errLine_ = 219;

            if (apdat_.resRunway_ != null)
                apdat_.resRunway_.Dispose();

            apdat_.resRunway_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resRunway_.Load(RecordStore.ReadRecord(1, 15));
            loadCnt_ += 1;

            errLine_ = 220;
            
            try
            {
                errLine_ = 221;
                // The creature and airplane archives are opened by name, not from a record.
                jar = new JarInflater("creature");

                errLine_ = 222;

                if (apdat_.resCreature_ != null)
                    apdat_.resCreature_.Dispose();

                apdat_.resCreature_ = new ResourceManager("", null, null, null, null, null, null);
                apdat_.resCreature_.Load(jar);

                errLine_ = 223;

                String[] list = Util.AdjustIndexedFileList(
                        StringUtil.LoadStringArray(jar, "seb.inf", true));
                apdat_.creatureShapeFiles_ = new String[list.Length];

                // Only indices from 100 up are filled; lower entries stay null. A file name equal
                // to the default for its index is stored as "", so "" means present but default
                // and null means absent.
                for (int i = 100; i < list.Length; i++)
                {
                    if (list[i] != null)
                    {
                        apdat_.creatureShapeFiles_[i] = Util.GetFileNameWithoutExtension(list[i]);

                        // デフォルトは変更対象ではないのでから文字にする
                        if (apdat_.creatureShapeFiles_[i].Equals(apdat_.GetDefaultCreatureShapeFile(i)))
                        {
                            apdat_.creatureShapeFiles_[i] = "";
                        }
                    }
                }

                errLine_ = 224;

                list = Util.AdjustIndexedFileList(
                        StringUtil.LoadStringArray(jar, "img.inf", true));
                apdat_.creatureImageFiles_ = new String[list.Length];
                apdat_.creatureImages_ = new Image[list.Length];

                // Image names are filled from index 0 and compared with the default in the same
                // way as the shape names.
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i] == null) continue;

                    apdat_.creatureImageFiles_[i] = Util.GetFileName(list[i]);

                    // デフォルトは変更対象ではないのでから文字にする
                    if (apdat_.creatureImageFiles_[i].Equals(apdat_.GetDefaultCreatureImageFile(i)))
                    {
                        apdat_.creatureImageFiles_[i] = "";
                    }
                }

                errLine_ = 225;
            }
            finally
            {
                if (jar != null) jar.Close();
                jar = null;
            }

            loadCnt_ += 1;

            errLine_ = 226;

            try
            {
                jar = new JarInflater("airplane");

                errLine_ = 227;

                if (apdat_.resAirplane_ != null)
                    apdat_.resAirplane_.Dispose();

                apdat_.resAirplane_ = new ResourceManager().SetRecordNameBits(0);
                apdat_.resAirplane_.Load(jar);

                errLine_ = 228;

                String[] list = Util.AdjustIndexedFileList(
                        StringUtil.LoadStringArray(jar, "seb.inf", true));
                apdat_.airplaneShapeFiles_ = new String[list.Length];

                for (int i = 100; i < list.Length; i++)
                {
                    if (list[i] != null)
                    {
                        apdat_.airplaneShapeFiles_[i] = Util.GetFileNameWithoutExtension(list[i]);

                        // デフォルトは変更対象ではないのでから文字にする
                        if (apdat_.airplaneShapeFiles_[i].Equals(apdat_.GetDefaultAirplaneShapeFile(i)))
                        {
                            apdat_.airplaneShapeFiles_[i] = "";
                        }
                    }
                }

                errLine_ = 229;

                list = Util.AdjustIndexedFileList(
                        StringUtil.LoadStringArray(jar, "work_img.inf", true));
                // Makes a list.Length x 16 table of image names and images. Slot 0 of each index
                // from 100 up gets the name from work_img.inf.
                apdat_.airplaneImageFiles_ = JTool.MakeArray<string[][]>(list.Length, 16);
                apdat_.airplaneImages_ = JTool.MakeArray<Image[][]>(list.Length, 16);

                for (int i = 100; i < list.Length; i++)
                {
                    if (list[i] != null)
                        apdat_.airplaneImageFiles_[i][0] = Util.GetFileName(list[i]);
                }

                errLine_ = 230;

                // 野良アサルトのファイル名を変更しているので元に戻鄭
                for (int i = 100; i < apdat_.airplaneImageFiles_.Length; i++)
                {
                    String baseFileName = apdat_.airplaneImageFiles_[i][0];

                    if (baseFileName == null)
                        continue;

                    String model = Util.GetFileNameWithoutExtension(baseFileName);

                    if (model.IndexOf('_') == -1)
                    {
                        apdat_.airplaneImageFiles_[i] = new String[] { apdat_.airplaneImageFiles_[i][0] };
                    }
                    else
                    {
                        model = model.SubstringJ(0, model.IndexOf('_'));

                        for (int c = 0; c < apdat_.airplaneImageFiles_[i].Length; c++)
                        {
                            apdat_.airplaneImageFiles_[i][c] = model + '_'
                                                             + data.AirplaneData.COLORFILE[c] + ".png";
                        }
                    }
                }

                errLine_ = 231;
            }
            finally
            {
                if (jar != null) jar.Close();
                jar = null;
            }

            loadCnt_ += 1;

            errLine_ = 232;

            if (apdat_.resParts_ != null)
                apdat_.resParts_.Dispose();

            apdat_.resParts_ = new ResourceManager().SetRecordNameBits(0);
            // resParts_ and resLottery_ count as one progress step.
            apdat_.resParts_.Load(RecordStore.ReadRecord(1, 6));

            if (apdat_.resLottery_ != null)
                apdat_.resLottery_.Dispose();

            apdat_.resLottery_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resLottery_.Load(RecordStore.ReadRecord(1, 24));
            loadCnt_ += 1;

            errLine_ = 233;

            if (apdat_.resBullet_ != null)
                apdat_.resBullet_.Dispose();

            try
            {
                jar = new JarInflater(RecordStore.ReadRecord(1, 7));

                errLine_ = 234;

                apdat_.resBullet_ = new ResourceManager().SetRecordNameBits(0);
                apdat_.resBullet_.Load(jar);

                errLine_ = 235;

                // For each named bullet shape, looks for a text file in the same archive named
                // from the shape name up to its last dot plus "_size.txt", for example "shot.seb"
                // to "shot_size.txt". Each line is parsed into an int array, one per row. Shapes
                // without such a file keep the empty entry.
                Seb[] sebs = apdat_.resBullet_.seb;
                apdat_.resBulletDomains_ = JTool.MakeArray<int[][][]>(sebs.Length, 0);

                for (int i = 0; i < sebs.Length; i++)
                {
                    if (sebs[i] == null) continue;
                    String sebName = sebs[i].GetName();
                    if (sebName == null || sebName.Length == 0) continue;
                    sebName = sebName.SubstringJ(0, sebName.LastIndexOf('.')) + "_size.txt";

                    if (!jar.Exist(sebName)) continue;

                    byte[] sizeData = jar.GetData(sebName);

                    String[] lines = StringUtil.Split(
                            JString.New(sizeData), "\n");
                    apdat_.resBulletDomains_[i] = JTool.MakeArray<int[][]>(lines.Length, 4);

                    for (int row = 0; row < lines.Length; row++)
                    {
                        apdat_.resBulletDomains_[i][row] = Util.GetIntArray(lines[row]);
                    }
                }

                errLine_ = 236;
            }
            finally
            {
                if (jar != null) jar.Close();
                jar = null;
            }

            loadCnt_ += 1;

            errLine_ = 237;

            if (apdat_.resEffect_ != null)
                apdat_.resEffect_.Dispose();

            apdat_.resEffect_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resEffect_.Load(RecordStore.ReadRecord(1, 19));
            loadCnt_ += 1;

            errLine_ = 238;

            // FriendForm loads its own resources here, and that counts as one progress step.
            FriendForm.LoadResource();
            loadCnt_ += 1;

            errLine_ = 239;

            if (apdat_.resResult_ != null)
                apdat_.resResult_.Dispose();

            apdat_.resResult_ = new ResourceManager().SetRecordNameBits(0);
            apdat_.resResult_.Load(RecordStore.ReadRecord(1, 13));
            loadCnt_ += 1;
            errLine_ = 240;

            /* 初期化 */
            apdat_.airplaneShape_ = new ShapeData[apdat_.airplaneShapeFiles_.Length];
            apdat_.creatureShape_ = new ShapeData[apdat_.creatureShapeFiles_.Length];

            // Record 0 of store 1 is the text-data archive. Every table from manual.txt through
            // lots.txt is read from it below.
            byte[] res = RecordStore.ReadRecord(1, 0);
            loadCnt_ += 1;

            errLine_ = 241;

            // Installs RecordStoreResume as the record store listener.
            RecordStore.SetListener(new RecordStoreResume());

            jar = null;
            String[] contents = null;

            try
            {
                errLine_ = 242;
                jar = new JarInflater(res);
                loadCnt_ += 1;

                /* マニュアル */
                java.io.InputStream input = null;

                try
                {
                    input = jar.GetInputStream("manual.txt");
                    byte[] data = StreamUtil.Read(input);
                    // Text files are split on "|" into entries; manual, talk and event message
                    // text are stored that way without further parsing.
                    apdat_.manualTexts_ = StringUtil.Split(
                            JString.New(data), "|");
                }
                finally
                {
                    if (input != null) input.Close();
                    input = null;
                }

                errLine_ = 243;

                /* 台詞 */
                try
                {
                    input = jar.GetInputStream("talk.txt");
                    byte[] data = StreamUtil.Read(input);
                    AppData.talks_ = StringUtil.Split(
                            JString.New(data), "|");
                }
                finally
                {
                    if (input != null) input.Close();
                    input = null;
                }

                /* ニュース */
                try
                {
                    input = jar.GetInputStream("news.txt");
                    byte[] data = StreamUtil.Read(input);
                    String[] txts = StringUtil.Split(
                            JString.New(data), "|");
                    apdat_.newsTypes_ = new int[txts.Length];
                    apdat_.newsTitles_ = new String[txts.Length];
                    apdat_.newsTexts_ = new String[txts.Length];

                    // Each news entry must have at least three tab-separated columns: a numeric
                    // type, a title and a body.
                    for (int i = 0; i < txts.Length; i++)
                    {
                        String[] columns = StringUtil.Split(txts[i], "\t");
                        apdat_.newsTypes_[i] = JInteger.ParseInt(columns[0]);
                        apdat_.newsTitles_[i] = columns[1];
                        apdat_.newsTexts_[i] = columns[2];
                    }
                }
                finally
                {
                    if (input != null) input.Close();
                    input = null;
                }

                /* イベント */
                global::java.util.Vector evtVector = new global::java.util.Vector();
                contents = StringUtil.LoadStringArray(jar, "events.txt");
                apdat_.eventData_ = new EventData[contents.Length];

                // Every event goes into eventData_. Only events whose terms script is empty, or
                // whose first term does not start with 0, are also kept in updateEventData_. That
                // list is built from the objects before AdjustDataList runs.
                for (int i = 0; i < contents.Length; i++)
                {
                    apdat_.eventData_[i] = new EventData(contents[i]);

                    // マップイベント経験発生しないのでクライアントロードはせずに抜く
                    if (apdat_.eventData_[i].termsScript_.Length == 0
                        || apdat_.eventData_[i].termsScript_[0].Length == 0
                        || apdat_.eventData_[i].termsScript_[0][0] != 0)
                    {
                        evtVector.AddElement(apdat_.eventData_[i]);
                    }
                }

                apdat_.eventData_ = (EventData[]) apdat_.AdjustDataList(apdat_.eventData_, 2);
                apdat_.updateEventData_ = new EventData[evtVector.Size()];
                for (int i = 0; i < apdat_.updateEventData_.Length; i++)
                {
                    apdat_.updateEventData_[i] = (EventData) evtVector.ElementAt(i);
                }

                /* イベントメッセージ */
                try
                {
                    input = jar.GetInputStream("evtmsgs.txt");
                    byte[] data = StreamUtil.Read(input);
                    apdat_.eventMsgs_ = StringUtil.Split(
                            JString.New(data), "|");
                }
                finally
                {
                    if (input != null) input.Close();
                    input = null;
                }

                /* 固有名称 */
                try
                {
                    input = jar.GetInputStream("strtbl.txt");
                    byte[] data = StreamUtil.Read(input);
                    // Loads the name table that EventData uses.
                    EventData.LoadStringTable(JString.New(data));
                }
                finally
                {
                    if (input != null) input.Close();
                    input = null;
                }

                errLine_ = 244;

                /* 属性 */
                contents = StringUtil.LoadStringArray(jar, "attributes.txt");
                apdat_.attributeData_ = new AttributeData[contents.Length];

                for (int i = 0; i < apdat_.attributeData_.Length; i++)
                {
                    apdat_.attributeData_[i] = new AttributeData(i, contents[i]);
                }

                /* キャラクター */
                apdat_.characterSource_ = StringUtil.LoadStringArray(jar, "charas.txt");
                apdat_.characters_ = new Character[apdat_.characterSource_.Length];

                for (int i = 0; i < apdat_.characterSource_.Length; i++)
                {
                    apdat_.characters_[i] = new Character(i, apdat_.characterSource_[i]);
                }

                // Reorders the characters with list code 0. The indexes taken below are positions
                // in that adjusted array.
                apdat_.characters_ = (Character[]) apdat_.AdjustDataList(apdat_.characters_, 0);

                /* 住民リスト */
                global::java.util.Vector vPtrl = new global::java.util.Vector();
                global::java.util.Vector vSitter = new global::java.util.Vector();

                // Characters with talk_ -1 are skipped. Those with motions_[3] set become walkers;
                // those with motions_[0] set and group bit 1 become sitters. One character can be
                // in both lists.
                for (int i = 0; i < apdat_.characters_.Length; i++)
                {
                    Character c = apdat_.characters_[i];

                    if (c == null || c.talk_ == -1) continue;

                    if (c.motions_[3] != 0)
                    {
                        vPtrl.AddElement(new JInteger(i));
                    }

                    if (c.motions_[0] != 0
                        && BitUtil.Check(c.groupBits_, 1))
                    {
                        vSitter.AddElement(new JInteger(i));
                    }
                }

                apdat_.walkResidents_ = Util.IntegerVectorToIntAry(vPtrl);
                apdat_.sitResidents_ = Util.IntegerVectorToIntAry(vSitter);

                loadCnt_ += 1;
                errLine_ = 245;

                /* 住民トーク */
                contents = StringUtil.LoadStringArray(jar, "resident_talks.txt");
                apdat_.residentTalkData_ = new ResidentTalkData[contents.Length];

                for (int i = 0; i < apdat_.residentTalkData_.Length; i++)
                {
                    apdat_.residentTalkData_[i] = new ResidentTalkData(contents[i]);
                }

                apdat_.residentTalkData_ = (ResidentTalkData[]) apdat_.AdjustDataList(
                        apdat_.residentTalkData_, 19);

                /* アイテム */
                contents = StringUtil.LoadStringArray(jar, "items.txt");
                apdat_.itemData_ = new ItemData[contents.Length];

                for (int i = 0; i < apdat_.itemData_.Length; i++)
                {
                    apdat_.itemData_[i] = new ItemData(contents[i]);
                    apdat_.itemData_[i].sort_ = i;
                }

                apdat_.itemData_ = (ItemData[]) apdat_.AdjustDataList(apdat_.itemData_, 13);

                /* アイテムのカテゴリ対応表 */
                apdat_.itemDataTable_ = new ItemData[20][];

                // Groups items by category into 20 buckets, each keeping the order of itemData_.
                // An item whose category is outside 0 to 19 ends up in no bucket.
                for (int i = 0; i < 20; i++)
                {
                    global::java.util.Vector v = new global::java.util.Vector();

                    for (int j = 0; j < apdat_.itemData_.Length; j++)
                    {
                        if (apdat_.itemData_[j] != null && apdat_.itemData_[j].category_ == i)
                        {
                            v.AddElement(apdat_.itemData_[j]);
                        }
                    }

                    apdat_.itemDataTable_[i] = new ItemData[v.Size()];

                    for (int j = 0; j < v.Size(); j++)
                    {
                        apdat_.itemDataTable_[i][j] = (ItemData) v.ElementAt(j);
                    }
                }

                /* カフェ仕様ツールリスト */
                global::java.util.Vector vcafe = new global::java.util.Vector();

                for (int i = 0; i < apdat_.itemData_.Length; i++)
                {
                    if (apdat_.itemData_[i] != null && apdat_.itemData_[i].IsUseCafe())
                    {
                        vcafe.Add(apdat_.itemData_[i]);
                    }
                }

                apdat_.toolCafes_ = new ItemData[vcafe.Size()];

                for (int i = 0; i < vcafe.Size(); i++)
                {
                    apdat_.toolCafes_[i] = (ItemData) vcafe.ElementAt(i);
                }

                /* アイテム実体テーブル */
                errLine_ = 246;
                // Each item id gets one instance slot, or three when IsQuality is true; all slots
                // start at -1 and null ids keep theirs.
                apdat_.itemIndexTable_ = new int[apdat_.itemData_.Length][];

                // まずはid元テーブルでindex初期化
                for (int i = 0; i < apdat_.itemData_.Length; i++)
                {
                    ItemData data = apdat_.itemData_[i];
                    int cnt = 1;

                    if (data != null && data.IsQuality())
                    {
                        cnt = 3;
                    }

                    apdat_.itemIndexTable_[i] = new int[cnt];
                    Util.ArrayInit(apdat_.itemIndexTable_[i], -1);
                }

                // 実体Vector用意しつつテーブルを完成
                global::java.util.Vector vitem = new global::java.util.Vector();

                // Builds one Item per slot and writes its index in the flat list. Example: ids 0
                // (plain), 1 (quality), 2 (null), 3 (plain) give [0], [1,2,3], [-1], [4] and five
                // items.
                for (int itemId = 0; itemId < apdat_.itemData_.Length; itemId++)
                {
                    ItemData itemData = apdat_.itemData_[itemId];

                    if (itemData == null)
                        continue;

                    int cnt = 1;

                    if (itemData.IsQuality())
                    {
                        cnt = 3;
                    }

                    for (int quality = 0; quality < cnt; quality++)
                    {
                        apdat_.itemIndexTable_[itemId][quality] = vitem.Size();
                        Item actual = new Item(itemData);
                        actual.quality_ = quality;
                        actual.stock_ = 0;
                        actual.id_ = apdat_.itemIndexTable_[itemId][quality];
                        vitem.AddElement(actual);
                    }
                }

                apdat_.items_ = new Item[vitem.Size()];

                for (int i = 0; i < vitem.Size(); i++)
                {
                    apdat_.items_[i] = (Item) vitem.ElementAt(i);
                }

                // 実体テーブル作成完了
                apdat_.itemTable_ = new Item[apdat_.itemIndexTable_.Length][];

                // Turns the index table into direct Item references; slots still at -1 stay null.
                for (int i = 0; i < apdat_.itemTable_.Length; i++)
                {
                    apdat_.itemTable_[i] = new Item[apdat_.itemIndexTable_[i].Length];

                    for (int j = 0; j < apdat_.itemIndexTable_[i].Length; j++)
                    {
                        int idx = apdat_.itemIndexTable_[i][j];
                        if (idx != -1)
                        {
                            apdat_.itemTable_[i][j] = apdat_.items_[idx];
                        }
                    }
                }

                // SP効果付与対象アイテム共通のフィールド用
                ItemData[] spEffectItems = apdat_.itemDataTable_[2];
                // Every category-2 item gets its 13-int array before any pair is recorded, so
                // SetCombination finds every category-2 item already prepared.
                for (int i = 0; i < spEffectItems.Length; i++)
                {
                    spEffectItems[i].combinationBits_ = new int[13];
                }

                for (int i = 0; i < spEffectItems.Length; i++)
                {
                    ItemData item = spEffectItems[i];

                    for (int j = 0; j < item.combination_.Length; j++)
                    {
                        ItemData.SetCombination(item.id_, item.combination_[j][0], item.combination_[j][1]);
                    }
                }

                errLine_ = 247;

                /* 勲章 */
                contents = StringUtil.LoadStringArray(jar, "wappens.txt");
                apdat_.wappenData_ = new WappenData[contents.Length];

                for (int i = 0; i < apdat_.wappenData_.Length; i++)
                {
                    apdat_.wappenData_[i] = new WappenData(contents[i]);
                }

                apdat_.wappenData_ = (WappenData[]) apdat_.AdjustDataList(
                        apdat_.wappenData_, 22);

                /* 写真ボーナス */
                contents = StringUtil.LoadStringArray(jar, "photoBonus.txt");
                apdat_.photoBonusData_ = new PhotoBonusData[contents.Length];

                for (int i = 0; i < apdat_.photoBonusData_.Length; i++)
                {
                    apdat_.photoBonusData_[i] = new PhotoBonusData(contents[i]);
                }

                apdat_.photoBonusData_ = (PhotoBonusData[]) apdat_.AdjustDataList(
                        apdat_.photoBonusData_, 21);

                /* フロア */
                contents = StringUtil.LoadStringArray(jar, "floors.txt");
                apdat_.floorData_ = new FloorData[contents.Length];

                for (int i = 0; i < apdat_.floorData_.Length; i++)
                {
                    apdat_.floorData_[i] = new FloorData(contents[i]);
                }

                apdat_.floorData_ = (FloorData[]) apdat_.AdjustDataList(
                        apdat_.floorData_, 16);

                /* マップ装飾アイテム */
                contents = StringUtil.LoadStringArray(jar, "decorations.txt");
                apdat_.decorationData_ = new DecorationData[contents.Length];

                for (int i = 0; i < apdat_.decorationData_.Length; i++)
                {
                    apdat_.decorationData_[i] = new DecorationData(contents[i]);
                    apdat_.decorationData_[i].sort_ = i;
                }

                apdat_.decorationData_ = (DecorationData[]) apdat_.AdjustDataList(
                        apdat_.decorationData_, 18);

                /* 総合評価 */
                contents = StringUtil.LoadStringArray(jar, "team_ratings.txt");
                apdat_.teamRatingData_ = new TeamRatingData[contents.Length];

                for (int i = 0; i < apdat_.teamRatingData_.Length; i++)
                {
                    apdat_.teamRatingData_[i] = new TeamRatingData(i, contents[i]);
                }

                /* 補給物資 */
                contents = StringUtil.LoadStringArray(jar, "reinforce_groups.txt");
                apdat_.reinforceGroupData_ = new ReinforceGroupData[contents.Length];

                for (int i = 0; i < apdat_.reinforceGroupData_.Length; i++)
                {
                    apdat_.reinforceGroupData_[i] = new ReinforceGroupData(contents[i]);
                }

                apdat_.reinforceGroupData_ = (ReinforceGroupData[]) apdat_.AdjustDataList(
                        apdat_.reinforceGroupData_, 15);

                /* 工房開発工程 */
                contents = StringUtil.LoadStringArray(jar, "technology.txt");
                apdat_.technologyData_ = new TechnologyData[contents.Length];

                for (int i = 0; i < apdat_.technologyData_.Length; i++)
                {
                    apdat_.technologyData_[i] = new TechnologyData(i, contents[i]);
                }

                /* 特訓メニュー */
                contents = StringUtil.LoadStringArray(jar, "trainings.txt");
                apdat_.trainingData_ = new TrainingData[contents.Length];

                for (int i = 0; i < apdat_.trainingData_.Length; i++)
                {
                    apdat_.trainingData_[i] = new TrainingData(i, contents[i]);
                }

                loadCnt_ += 1;

                errLine_ = 248;

                /* 機体 */
                contents = StringUtil.LoadStringArray(jar, "airplanes.txt");
                apdat_.airplaneData_ = new AirplaneData[contents.Length];

                for (int i = 0; i < apdat_.airplaneData_.Length; i++)
                {
                    apdat_.airplaneData_[i] = new AirplaneData(contents[i]);
                    apdat_.airplaneData_[i].sort_ = i;
                }

                apdat_.airplaneData_ = (AirplaneData[]) apdat_.AdjustDataList(
                        apdat_.airplaneData_, 3);

                loadCnt_ += 1;

                /* パーカー */
                contents = StringUtil.LoadStringArray(jar, "creatures.txt");
                apdat_.creatureData_ = new CreatureData[contents.Length];

                for (int i = 0; i < apdat_.creatureData_.Length; i++)
                {
                    apdat_.creatureData_[i] = new CreatureData(i, contents[i]);
                    apdat_.creatureData_[i].testOrder_ = i;
                    apdat_.creatureData_[i].sort_ = i;
                }

                apdat_.creatureData_ = (CreatureData[]) apdat_.AdjustDataList(
                        apdat_.creatureData_, 5);

                /* パーツカテゴリ */
                contents = StringUtil.LoadStringArray(jar, "partsCategories.txt");
                apdat_.partsCategoryData_ = new PartsCategoryData[contents.Length];

                for (int i = 0; i < apdat_.partsCategoryData_.Length; i++)
                {
                    apdat_.partsCategoryData_[i] = new PartsCategoryData(contents[i]);
                }

                apdat_.partsCategoryData_ = (PartsCategoryData[]) apdat_.AdjustDataList(
                        apdat_.partsCategoryData_, 7);

                errLine_ = 249;
                /* パーツ */
                contents = StringUtil.LoadStringArray(jar, "parts.txt");
                apdat_.partsData_ = new PartsData[contents.Length];

                for (int i = 0; i < apdat_.partsData_.Length; i++)
                {
                    apdat_.partsData_[i] = new PartsData(contents[i]);
                    apdat_.partsData_[i].sort_ = i;
                }

                apdat_.partsData_ = (PartsData[]) apdat_.AdjustDataList(
                        apdat_.partsData_, 4);

                // カテゴリ対応表
                apdat_.partsDataTable_ = new PartsData[apdat_.partsCategoryData_.Length][];
                for (int i = 0; i < apdat_.partsDataTable_.Length; i++)
                {
                    global::java.util.Vector v = new global::java.util.Vector();

                    for (int j = 0; j < apdat_.partsData_.Length; j++)
                    {
                        if (apdat_.partsData_[j] != null && apdat_.partsData_[j].category_ == i)
                        {
                            v.AddElement(apdat_.partsData_[j]);
                        }
                    }

                    apdat_.partsDataTable_[i] = new PartsData[v.Size()];

                    for (int j = 0; j < v.Size(); j++)
                    {
                        apdat_.partsDataTable_[i][j] = (PartsData) v.ElementAt(j);
                    }
                }

                errLine_ = 250;
                /* 校章 */
                contents = StringUtil.LoadStringArray(jar, "emblems.txt");
                apdat_.emblemData_ = new EmblemData[contents.Length];

                for (int i = 0; i < apdat_.emblemData_.Length; i++)
                {
                    apdat_.emblemData_[i] = new EmblemData(i, contents[i]);
                }

                // 逆テーブル作成
                apdat_.emblemTable_ = new int[256];
                Util.ArrayInit(apdat_.emblemTable_, -1);

                for (int i = 0; i < apdat_.emblemData_.Length; i++)
                {
                    for (int j = 0; j < apdat_.emblemData_[i].images_.Length; j++)
                    {
                        int rsc = apdat_.emblemData_[i].images_[j];

                        if (rsc != -1)
                        {
                            apdat_.emblemTable_[rsc] = i * 100 + j;
                        }
                    }
                }

                loadCnt_ += 1;

                /* 弾 */
                contents = StringUtil.LoadStringArray(jar, "bullets.txt");
                apdat_.bulletData_ = new BulletData[contents.Length];

                for (int i = 0; i < apdat_.bulletData_.Length; i++)
                {
                    apdat_.bulletData_[i] = new BulletData(i, contents[i]);
                }

                /* 職業 */
                contents = StringUtil.LoadStringArray(jar, "jobs.txt");
                apdat_.jobData_ = new JobData[contents.Length];

                for (int i = 0; i < apdat_.jobData_.Length; i++)
                {
                    apdat_.jobData_[i] = new JobData(i, contents[i]);
                }

                /* エリア */
                contents = StringUtil.LoadStringArray(jar, "areas.txt");
                apdat_.areaData_ = new AreaData[contents.Length];

                for (int i = 0; i < apdat_.areaData_.Length; i++)
                {
                    apdat_.areaData_[i] = new AreaData(contents[i]);
                }

                apdat_.areaData_ = (AreaData[]) apdat_.AdjustDataList(
                        apdat_.areaData_, 8);

                // challengeArea_ ends up as the last area for which IsChallenge is true.
                for (int i = 0; i < apdat_.areaData_.Length; i++)
                {
                    if (apdat_.areaData_[i] != null && apdat_.areaData_[i].IsChallenge())
                    {
                        apdat_.challengeArea_ = apdat_.areaData_[i];
                    }
                }

                apdat_.landformAreas_ = new AreaData[10][];
                global::java.util.Vector[] vAryLandformAreas = new global::java.util.Vector[10];

                for (int i = 0; i < vAryLandformAreas.Length; i++)
                {
                    vAryLandformAreas[i] = new global::java.util.Vector();
                }

                // Sorts areas of type 0 into ten buckets by baseLandform_, which must be 0 to 9;
                // other types are left out.
                for (int i = 0; i < apdat_.areaData_.Length; i++)
                {
                    AreaData a = apdat_.areaData_[i];

                    if (a != null && a.type_ == 0)
                    {
                        vAryLandformAreas[a.baseLandform_].AddElement(a);
                    }
                }

                for (int i = 0; i < apdat_.landformAreas_.Length; i++)
                {
                    apdat_.landformAreas_[i] = new AreaData[vAryLandformAreas[i].Size()];

                    for (int j = 0; j < apdat_.landformAreas_[i].Length; j++)
                    {
                        apdat_.landformAreas_[i][j] = (AreaData) vAryLandformAreas[i].ElementAt(j);
                    }
                }

                /* クエスト */
                contents = StringUtil.LoadStringArray(jar, "quests.txt");
                apdat_.questData_ = new QuestData[contents.Length];

                for (int i = 0; i < apdat_.questData_.Length; i++)
                {
                    apdat_.questData_[i] = new QuestData(contents[i]);
                }

                apdat_.questData_ = (QuestData[]) apdat_.AdjustDataList(
                        apdat_.questData_, 10);

                /* スキル */
                contents = StringUtil.LoadStringArray(jar, "skills.txt");
                apdat_.skillData_ = new SkillData[contents.Length];
                // sortedSkillData_ keeps the file order, before AdjustDataList reorders
                // skillData_.
                apdat_.sortedSkillData_ = new SkillData[contents.Length];

                for (int i = 0; i < apdat_.skillData_.Length; i++)
                {
                    apdat_.skillData_[i] = new SkillData(contents[i]);
                    apdat_.skillData_[i].sort_ = i;
                    apdat_.sortedSkillData_[i] = apdat_.skillData_[i];
                }

                apdat_.skillData_ = (SkillData[]) apdat_.AdjustDataList(
                        apdat_.skillData_, 6);

                /* 付与攻撃に対する耐性スキルテーブル作成 */
                global::java.util.Vector vec = new global::java.util.Vector();

                // Collects skills whose first resist entry is not -1.
                for (int i = 0; i < apdat_.skillData_.Length; i++)
                {
                    if (apdat_.skillData_[i] != null
                        && apdat_.skillData_[i].enchantResist_[0][0] != -1)
                    {
                        vec.AddElement(apdat_.skillData_[i]);
                    }
                }

                apdat_.resistEnchantSkills_ = new SkillData[vec.Size()];

                for (int i = 0; i < apdat_.resistEnchantSkills_.Length; i++)
                {
                    apdat_.resistEnchantSkills_[i] = (SkillData) vec.ElementAt(i);
                }

                /* オーラスキルテーブル作成 */
                global::java.util.Vector[] auraSkillList = new global::java.util.Vector[apdat_.auraSkillData_.Length];
                for (int i = 0; i < auraSkillList.Length; i++)
                {
                    auraSkillList[i] = new global::java.util.Vector();
                }
                for (int i = 0; i < apdat_.skillData_.Length; i++)
                {
                    if (apdat_.skillData_[i] == null) continue;
                    int auraGroup = apdat_.skillData_[i].auraGroup_;
                    if (auraGroup != -1)
                    {
                        auraSkillList[auraGroup].AddElement(apdat_.skillData_[i]);
                    }
                }
                for (int i = 0; i < auraSkillList.Length; i++)
                {
                    apdat_.auraSkillData_[i] = new SkillData[auraSkillList[i].Size()];
                    for (int j = 0; j < auraSkillList[i].Size(); j++)
                    {
                        apdat_.auraSkillData_[i][j] = (SkillData) auraSkillList[i].ElementAt(j);
                    }
                }

                loadCnt_ += 1;

                errLine_ = 251;

                /* 特殊効果 */
                contents = StringUtil.LoadStringArray(jar, "specialEffects.txt");
                apdat_.specialEffectData_ = new SpecialEffectData[contents.Length];

                for (int i = 0; i < apdat_.specialEffectData_.Length; i++)
                {
                    apdat_.specialEffectData_[i] = new SpecialEffectData(contents[i]);
                }

                apdat_.specialEffectData_ = (SpecialEffectData[]) apdat_.AdjustDataList(
                        apdat_.specialEffectData_, 11);

                /* 戦闘エフェクト */
                contents = StringUtil.LoadStringArray(jar, "effects.txt");
                apdat_.effectData_ = new EffectData[contents.Length];

                for (int i = 0; i < apdat_.effectData_.Length; i++)
                {
                    apdat_.effectData_[i] = new EffectData(contents[i]);
                }

                apdat_.effectData_ = (EffectData[]) apdat_.AdjustDataList(
                        apdat_.effectData_, 9);

                /* マップイベント */
                contents = StringUtil.LoadStringArray(jar, "mapEvents.txt");
                apdat_.mapEventData_ = new MapEventData[contents.Length];

                for (int i = 0; i < apdat_.mapEventData_.Length; i++)
                {
                    apdat_.mapEventData_[i] = new MapEventData(contents[i]);
                }

                apdat_.mapEventData_ = (MapEventData[]) apdat_.AdjustDataList(
                        apdat_.mapEventData_, 14);

                /* ランダムイベント */
                contents = StringUtil.LoadStringArray(jar, "randomEvents.txt");
                apdat_.randomEventData_ = new RandomEventData[contents.Length];

                for (int i = 0; i < apdat_.randomEventData_.Length; i++)
                {
                    apdat_.randomEventData_[i] = new RandomEventData(contents[i]);
                }

                apdat_.randomEventData_ = (RandomEventData[]) apdat_.AdjustDataList(
                        apdat_.randomEventData_, 12);

                /* 城下町 */
                contents = StringUtil.LoadStringArray(jar, "towns.txt");
                apdat_.townData_ = new TownData[contents.Length];

                for (int i = 0; i < apdat_.townData_.Length; i++)
                {
                    apdat_.townData_[i] = new TownData(contents[i]);
                }

                apdat_.townData_ = (TownData[]) apdat_.AdjustDataList(
                        apdat_.townData_, 17);

                loadCnt_ += 1;

                errLine_ = 252;

                /* ステージ */
                contents = StringUtil.LoadStringArray(jar, "stages.txt");
                apdat_.stageData_ = new StageData[contents.Length];

                for (int i = 0; i < apdat_.stageData_.Length; i++)
                {
                    apdat_.stageData_[i] = new StageData(i, contents[i]);
                }

                apdat_.stageData_ = (StageData[]) apdat_.AdjustDataList(
                        apdat_.stageData_, 20);

                /* くじびき */
                contents = StringUtil.LoadStringArray(jar, "lots.txt");
                apdat_.lotData_ = new LotData[contents.Length];

                for (int i = 0; i < apdat_.lotData_.Length; i++)
                {
                    apdat_.lotData_[i] = new LotData(contents[i]);
                }

                apdat_.lotData_ = (LotData[]) apdat_.AdjustDataList(
                        apdat_.lotData_, 23);
            }
            catch (Exception e)
            {
                if (Config.PRINT) Log.Info("读取=" + loadCnt_, null);
                throw e;
            }
            finally
            {
                if (jar != null) jar.Close();
                jar = null;
                contents = null;
                res = null;
            }

            #region smapplib

            /* アイテムの特殊テーブルの処理 */
            foreach (ItemData data in apdat_.itemDataTable_[9])
            {
                if (data.execsScript_ == null)
                    continue;

                foreach (int[] exec in data.execsScript_)
                {
                    if (exec[0] == 23)
                    {
                        data.medalRelationData_ = new DataPack(apdat_.floorData_[exec[1]]);
                    }

                    if (exec[0] == 34
                        || exec[0] == 38)
                    {
                        data.medalRelationData_ = new DataPack(apdat_.UnpackElements(exec[1]).GetItemData(true));
                    }

                    if (exec[0] == 10)
                    {
                        data.medalRelationData_ = new DataPack(apdat_.itemData_[exec[1]]);
                    }

                    if (exec[0] == 37)
                    {
                        data.medalRelationData_ = new DataPack(apdat_.characters_[exec[1]]);
                    }

                    if (data.explain_.Length == 0 && data.medalRelationData_ != null)
                    {
                        if (data.medalRelationData_.type_ == DataPack.TYPE_ITEM_DATA)
                        {
                            data.explain_ = data.medalRelationData_.GetItemData().explain_;
                        }

                        if (data.medalRelationData_.type_ == DataPack.TYPE_FLOOR_DATA)
                        {
                            data.explain_ = data.medalRelationData_.GetFloorData(false).explain_;
                        }
                    }

                    if (data.medalRelationData_ != null
                        && data.medalRelationData_.type_ == DataPack.TYPE_ITEM_DATA)
                    {
                        if (data.medalRelationData_.GetItemData().category_ == 3)
                        {
                            data.medalRelationData_ = null; // ｼﾅﾘｵｱｲﾃﾑを参照すると落ちるので暫定
                        }
                    }
                }
            }

            #endregion

            // Frees the text and list data made during loading before the last steps.
            Util.Gc();
            loadCnt_ += 1;

            errLine_ = 254;

            /* パイロット必要経験値テーブル */
            AppData.nextExpTable_ = new int[100];
            int nextExp = 30;
            int step = 15;

            for (int i = 0; i < AppData.nextExpTable_.Length; i++)
            {
                int lv = i + 1;
                AppData.nextExpTable_[i] = nextExp;
                if (lv == 5) step += 2;
                if (lv == 10) step += 4;
                if (lv == 20) step += 6;
                if (lv == 30) step += 8;
                if (lv == 40) step += 10;
                if (lv == 50) step += 15;
                if (lv == 60) step += 20;
                if (lv == 70) step += 25;
                if (lv == 80) step += 35;
                if (lv == 90) step += 50;

                nextExp += step;
            }

            loadCnt_ += 1;

            errLine_ = 256;

            /* user作成要静的データ */
            if (apdat_.sysSave_.bins[0].Length == 0)
            {
                apdat_.sysSave_.bins[0]
                        = new byte[apdat_.characters_.Length];
            }

            // img.incの読み込みが終わってるタイミングなので
            apdat_.InitTakeData();

            // Debug only: logs stages, quests and map events whose enemy fails
            // AppData.CheckEnemyArea. Nothing is changed.
            if (Config.DEBUG)
            {
                // 数値確認
                for (int i = 0; i < apdat_.stageData_.Length; i++)
                {
                    if (apdat_.stageData_[i] != null
                        && !AppData.CheckEnemyArea(apdat_.stageData_[i].boss_))
                    {
                        Log.Info("敌人地区不统一 : stage[" + i + "] "
                                 + apdat_.stageData_[i].name_, null);
                    }
                }
                for (int i = 0; i < apdat_.questData_.Length; i++)
                {
                    if (apdat_.questData_[i] != null
                        && !AppData.CheckEnemyArea(apdat_.questData_[i].boss_))
                    {
                        Log.Info("敌人地区不统一 : quest[" + i + "] "
                                 + apdat_.questData_[i].name_, null);
                    }
                }
                for (int i = 0; i < apdat_.mapEventData_.Length; i++)
                {
                    if (apdat_.mapEventData_[i] != null
                        && !AppData.CheckEnemyArea(apdat_.mapEventData_[i].enemy_))
                    {
                        Log.Info("敌人地区不统一: mapEvt[" + i + "] "
                                 + apdat_.mapEventData_[i].caption_, null);
                    }
                }
            }

            /* 文字列登録 */
            Graphics.SetAutoTextLayout(true);
            TextLayout.AddPictograph(
                    "star",
                    apdat_.resCom_.seb[174],
                    -1, 1, 0, 0, 1);
            TextLayout.AddPictograph(
                    "ap_type",
                    apdat_.resCom_.seb[117],
                    -1, 1, 0, -1, 0);
            TextLayout.AddPictograph(
                    "golf_fruit",
                    apdat_.resHangar_.seb[42],
                    -1, 1, 0, -1, 1);
            TextLayout.AddPictograph(
                    "point_fruit",
                    apdat_.resHangar_.seb[45],
                    -1, 1, 0, -1, 1);
            TextLayout.AddPictograph(
                    "minako",
                    apdat_.resGame_.seb[81],
                    -1, 1, 0, -1, 0);
            TextLayout.AddPictograph(
                    "pt",
                    apdat_.resCom_.seb[106],
                    0, 0, 0, 1, 0);
            TextLayout.AddPictograph(
                    "medal", apdat_.resCom_.seb[145],
                    1, 0, 0, 0, 0
            ).Transform = Matrix.Scale(0.5f, 0.5f, 0, 0);
            TextLayout.AddPictograph(
                    "gold", apdat_.resCom_.seb[100],
                    0, 1, 0, 0, 0
            ).Transform = Matrix.Scale(0.85f, 0.85f, 0, 0);
            TextLayout.AddPictograph(
                    "gldwpn", apdat_.resCom_.seb[206],
                    0, 1, 0, 0, 0
            ).Transform = Matrix.Scale(0.5f, 0.5f, 0, 0);
            TextLayout.AddPictograph(
                    "pltwpn", apdat_.resCom_.seb[206],
                    0, 1, 0, 0, 0
            ).Transform = Matrix.Scale(0.5f, 0.5f, 0, 0);

            // イメージリソースに予め出番をつけておく必要はないので
            // テキスト文字列を登録しておしまいです

            // パーカー
            for (int i = 0; i < apdat_.creatureData_.Length; i++)
            {
                CreatureData data = apdat_.creatureData_[i];

                if (data == null) continue;

                data.explain_ = AppData.RegistString(data.explain_);

                if (data.actionText_ != null)
                {
                    for (int j = 0; j < data.actionText_.Length; j++)
                    {
                        data.actionText_[j] = AppData.RegistString(data.actionText_[j]);
                    }
                }
            }

            // 機体
            for (int i = 0; i < apdat_.airplaneData_.Length; i++)
            {
                AirplaneData data = apdat_.airplaneData_[i];

                if (data == null) continue;

                // Model, name and effect or event names are registered as empty strings and are
                // not taken from the data.
                data.originalModel_ = AppData.RegistString("");
                data.originalName_ = AppData.RegistString("");
                data.explain_ = AppData.RegistString(data.explain_);
            }

            // エリア
            for (int i = 0; i < apdat_.areaData_.Length; i++)
            {
                AreaData data = apdat_.areaData_[i];

                if (data == null) continue;

                data.explain_ = AppData.RegistString(data.explain_);
            }

            // 弾
            for (int i = 0; i < apdat_.bulletData_.Length; i++)
            {
                BulletData data = apdat_.bulletData_[i];

                if (data == null) continue;

                data.text_ = AppData.RegistString(data.text_);
            }

            // エフェクト
            for (int i = 0; i < apdat_.effectData_.Length; i++)
            {
                EffectData data = apdat_.effectData_[i];

                if (data == null) continue;

                data.name_ = AppData.RegistString("");
            }

            // イベント
            for (int i = 0; i < apdat_.eventData_.Length; i++)
            {
                EventData data = apdat_.eventData_[i];

                if (data == null) continue;

                data.name_ = AppData.RegistString("");
            }

            // アイテム
            for (int i = 0; i < apdat_.itemData_.Length; i++)
            {
                ItemData data = apdat_.itemData_[i];

                if (data == null) continue;

                data.name_ = AppData.RegistString(data.name_);
                data.omit_ = AppData.RegistString(data.omit_);
                data.unit_ = AppData.RegistString(data.unit_);
                data.explain_ = AppData.RegistString(data.explain_);
                data.enchantExplain_ = AppData.RegistString(data.enchantExplain_);
            }

            for (int i = 0; i < apdat_.itemData_.Length; i++)
            {
                ItemData data = apdat_.itemData_[i];

                if (data == null) continue;

                data.name_ = AppData.RegistString(data.name_);
                data.omit_ = AppData.RegistString(data.omit_);
                data.unit_ = AppData.RegistString(data.unit_);
                data.explain_ = AppData.RegistString(data.explain_);
                data.enchantExplain_ = AppData.RegistString(data.enchantExplain_);
            }

            // パーツ
            for (int i = 0; i < apdat_.partsData_.Length; i++)
            {
                PartsData data = apdat_.partsData_[i];

                if (data == null) continue;

                data.explain_ = AppData.RegistString(data.explain_);

                if (data.attrArmsName_ != null)
                {
                    for (int j = 0; j < data.attrArmsName_.Length; j++)
                    {
                        data.attrArmsName_[j] = AppData.RegistString(data.attrArmsName_[j]);
                    }
                }

                if (data.attrArmsSource_ != null)
                {
                    for (int j = 0; j < data.attrArmsSource_.Length; j++)
                    {
                        for (int k = 0; k < data.attrArmsSource_[j].Length; k++)
                        {
                            data.attrArmsSource_[j][k] = AppData.RegistString(
                                    data.attrArmsSource_[j][k]);
                        }
                    }
                }
            }

            // クエスト
            for (int i = 0; i < apdat_.questData_.Length; i++)
            {
                QuestData data = apdat_.questData_[i];

                if (data == null) continue;

                data.name_ = AppData.RegistString(data.name_);
                data.prizeText_ = AppData.RegistString(data.prizeText_);
                data.explain_ = AppData.RegistString(data.explain_);
            }

            // スキル
            for (int i = 0; i < apdat_.skillData_.Length; i++)
            {
                SkillData data = apdat_.skillData_[i];

                if (data == null) continue;

                data.name_ = AppData.RegistString(data.name_);
                data.comment_ = AppData.RegistString(data.comment_);

                // All five skill text arrays are walked without a null check, so SkillData has to
                // supply each of them.
                for (int j = 0; j < data.textUse_.Length; j++)
                {
                    data.textUse_[j] = AppData.RegistString(data.textUse_[j]);
                }

                for (int j = 0; j < data.textUsePotence_.Length; j++)
                {
                    data.textUsePotence_[j] = AppData.RegistString(data.textUsePotence_[j]);
                }

                for (int j = 0; j < data.textEnchant_.Length; j++)
                {
                    data.textEnchant_[j] = AppData.RegistString(data.textEnchant_[j]);
                }

                for (int j = 0; j < data.textEnchantPotence_.Length; j++)
                {
                    data.textEnchantPotence_[j] = AppData.RegistString(
                            data.textEnchantPotence_[j]);
                }

                for (int j = 0; j < data.textEnchantLost_.Length; j++)
                {
                    data.textEnchantLost_[j] = AppData.RegistString(data.textEnchantLost_[j]);
                }
            }

            loadCnt_ += 1;

            /* 新スタイル対応（初期化時点で使うと都合が悪い処理をここで行う */
            this.ClassLoad();
            loadCnt_ += 1;
            SubForm.MethodLoad(0);
            loadCnt_ += 1;
            SubForm.MethodLoad(1);
            loadCnt_ += 1;
            SubForm.MethodLoad(2);
            loadCnt_ += 1;

            errLine_ = 256;


            if (Config.PRINT) Log.Info("读取=" + loadCnt_ + "/" + loadMax_, null);
        }

        /// <summary>
        /// Reads the player's score from the server and copies it into the system save, then saves.
        /// </summary>
        public void UpdateScoreFromNetwork()
        {
            /* ブート時の送受信で得たスコアをすぐに反映 */
            // Reads the second line of the response as a comma list. Empty fields become "0", so
            // ",10,,5," turns into "0,10,0,5,0". The response needs at least two lines.
            byte[] res = apdat_.CgiGetScore("0,1");
            String[] ress = StringUtil.Split(
                    JString.New(res), "\n");
            // ress[1] is the second line of the response; a response with fewer lines throws here.
            String scr = ress[1];

            /* 例）0,10000,22,55 */
            if (scr.StartsWith(","))
            {
                scr = "0" + scr;
            }

            if (scr.EndsWith(","))
            {
                scr += '0';
            }

            if (scr.IndexOf(",,") != -1)
            {
                scr = StringUtil.Replace(scr, ",,", ",0,");
            }

            string[] strAry = StringUtil.Split(scr, ",");
            // Each field overwrites both score slots: a zero field clears them, and a nonzero one
            // stores the value and the earlier-score label. The last field decides what is saved.
            for (int i = 0; i < strAry.Length; i++)
            {
                if (StringEx.Length(strAry[i]) == 0
                    || JLong.ParseLong(strAry[i]) == 0)
                {
                    /* 一度もスコアを登録していない */
                    apdat_.sysSave_.lngs[0] = (SecureLong) 0;
                    apdat_.sysSave_.lngs[1] = (SecureLong) 0;
                }
                else
                {
                    long score = JLong.ParseLong(strAry[i]);
                    apdat_.sysSave_.lngs[0] = (SecureLong) score;
                    apdat_.sysSave_.lngs[1] = (SecureLong) score;
                    apdat_.sysSave_.strs[0] = (SecureString) "[以前分数]";
                }
            }

            apdat_.SaveSystem();
        }

        //
        // 新スタイルⅡ対応
        // 新スタイルなクラスは利用できるように初期化
        //
        private void ClassLoad()
        {
            if (classLoad_ == null)
            {
                classLoad_ = new global::java.util.Vector();
                
                classLoad_.AddElement(new SubForm());
                classLoad_.AddElement(new RankForm());
                classLoad_.AddElement(new DelayEvent());
                classLoad_.AddElement(new panel.MainPanel());
                classLoad_.AddElement(new EventData());
                classLoad_.AddElement(new Character(0));
                classLoad_.AddElement(new ItemData());
                classLoad_.AddElement(new TextLayout());
            }
        }

        /// <summary>
        /// Keeps the base hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
