/*
 * Drives FieldForm through the form manager one frame at a time, as the running program would.
 * NewField builds a minimal AppData with one creature, stage, quest and message event, opens the
 * field and makes it the current form. Frames runs update and draw together and returns the last
 * frame's text. Get reads private fields such as script_, state_ and the camera and unit
 * positions. Some tests push steps into the script queue and call ExecFieldScript directly, while
 * others run Frames and set keys on the Canvas singleton, which later tests reuse.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Xunit;
using java.util;
using kairo.unity.graph;
using kairo.unity.ui;
using data;
using form;
using game;
using game.field;
using main;

/// <summary>
/// The field opens, its script queue, the status boxes and the battle hand-over, run through
/// FieldForm as the program joins it.
/// </summary>
public class FieldTests : TempDirs {
	// A 3x2 field: cells and a way, start (0,0), goal (2,1), dice chips 4/5/6, a drop, a fight.
	const string STAGE = "Bay\t1\t\t0\t1,2,1/1,1,1\t1,0,4/2,0,8/0,1,7/1,1,5/2,1,2\t0,0\t9\t0,30,5,1\t0\t-1\t100001\t1,1";
	// Two rows of ten cells, wide enough for the camera to move across.
	const string WIDE = "Wide\t1\t\t0\t1,1,1,1,1,1,1,1,1,1/1,1,1,1,1,1,1,1,1,1\t\t0,0\t9\t0,30,5,1\t0\t-1\t\t;;";

	/// <summary>
	/// eventData_ is sized 471 so that event 469 has an entry and 470 is left null. The message
	/// template fills &lt;0&gt; and &lt;1&gt; from the event. NewGameField runs before
	/// ChangeCurrentForm so the form opens on a field that is already built.
	/// </summary>
	internal static AppData NewField(string stage = STAGE) {
		AppData a = TestData.NewApp();
		a.creatureData_ = new CreatureData[]{ new CreatureData(0, "Bat\tex\t\t0") };
		a.stageData_ = new StageData[]{ new StageData(0, stage) };
		a.questData_ = new QuestData[]{ new QuestData("0\tFirst\t0\t\tprize\tex\t0") };
		a.eventData_ = new EventData[471];
		a.eventData_[469] = new EventData{ id_ = 469, msg_ = 0, execsScript_ = new int[0][] };
		a.eventMsgs_ = new string[]{ "<0> is <1>" };
		a.resField_ = Res(); a.resCom_ = Res();
		a.frmField_ = new FieldForm();
		a.frmBattle_ = new BattleForm();
		a.NewGameField();
		FormManager.GetInstance().ChangeCurrentForm(a.frmField_);
		return a;
	}
	/// <summary>
	/// resField_ and resCom_ each get their own manager loaded from the same two text lines.
	/// </summary>
	static ResourceManager Res() {
		ResourceManager r = new ResourceManager();
		r.Load(Encoding.UTF8.GetBytes("seb 200\nimg 1"));
		return r;
	}
	/// <summary>
	/// Reads only non-public instance fields. A wrong or public name makes GetField return null, so
	/// the call throws.
	/// </summary>
	internal static T Get<T>(object o, string name) {
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}
	/// <summary>
	/// Each frame draws into a new Graphics, so the returned text is the last frame's alone, and n
	/// = 0 returns "".
	/// </summary>
	internal static string Frames(int n) {
		string text = "";
		for(int i = 0; i < n; i++) {
			FormManager.GetInstance().Update();
			Graphics g = new Graphics();
			FormManager.GetInstance().Draw(g);
			text = g.GetText();
		}
		return text;
	}

	// The queue's step ids, head first.
	static string Ids(FieldForm f) {
		// Each queue entry is an object[] whose first element is an int[] holding the step id at
		// index 0.
		Vector v = Get<Vector>(f, "script_");
		string[] s = new string[v.Size()];
		for(int i = 0; i < s.Length; i++) s[i] = "" + ((int[])((object[])v.ElementAt(i))[0])[0];
		return string.Join(",", s);
	}
	// Frames drawn until on() is false.
	static int Lasts(Func<bool> on) {
		// Stops after 100 frames, and returns 0 if on() is already false.
		int n = 0;
		for(; on() && n < 100; n++) Frames(1);
		return n;
	}

	[Fact]
	public void TitleOpensFieldAndReachesCommandState() {
		AppData a = NewField();
		Assert.Same(a.frmField_, FormManager.GetInstance().GetForm(0));
		Assert.Equal(2, a.myGroup_.units_.Length);
		Assert.Equal(80, a.myGroup_.units_[0].fighter_.airplane_.durability_);
		Assert.Equal(50, a.myGroup_.units_[0].fighter_.GetStatus(1));
		// 120 frames take the opening to field state 1, with the command box in mode 2.
		string text = Frames(120);
		Assert.Equal(1, Get<int>(a.frmField_, "state_"));
		Assert.Equal(2, Get<CommandBox>(a.frmField_, "cmdBox_").mode_);
		Assert.Contains("100", text);
		Assert.Contains("First", text);
		// The camera X must equal the position computed for a point a quarter of the view right of
		// the unit and 20 px above it.
		int[] cam = a.frmField_.GetCameraPosition(Get<int>(a.frmField_, "unitX_") + FieldForm.VIEW_W / 4, Get<int>(a.frmField_, "unitY_") - 20);
		Assert.Equal(cam[0], Get<int>(a.frmField_, "camX_"));
	}

	[Fact]
	public void FirstScriptIdFollowsTheHeadOfTheQueue() {
		AppData a = NewField();
		FieldForm f = a.frmField_;
		f.ClearScript();
		f.AddScriptWait(0);
		f.AddScriptSe(5);
		// A wait is step 2 and a sound effect is step 11. RemoveScript(2) drops the wait, and
		// running the sound leaves the queue empty, which reads as -1.
		Assert.Equal(2, f.GetFirstScriptId());
		f.RemoveScript(2);
		Assert.Equal(11, f.GetFirstScriptId());
		f.ExecFieldScript();
		Assert.Equal(-1, f.GetFirstScriptId());
	}

	[Fact]
	public void CheckpointIsRequeuedAfterItsNotice() {
		AppData a = NewField();
		FieldForm f = a.frmField_;
		Frames(120);
		f.ClearScript();
		MapEventData ev = new MapEventData{ id_ = 3 };
		f.AddScriptCheckPoint(ev);
		// Twenty-one steps reach the notice, and the checkpoint has by then written its id, 3,
		// into save slot 131.
		for(int i = 0; i < 21; i++) f.ExecFieldScript();
		Assert.Equal(FieldForm.SCR_NOTICE, f.GetFirstScriptId());
		Assert.Equal(3, (int)a.save_.ints[131]);
		Frames(FieldForm.NOTICE_FRAMES + 15);
		Assert.Equal(-1, f.GetFirstScriptId());
		Assert.Equal(MapEventData.STATE_FINISH, ev.state_);
	}

	[Fact]
	public void GaugeWithMinusOneMaxNeverRaids() {
		AppData a = NewField();
		FieldForm f = a.frmField_;
		f.ClearScript();
		// The gauge step runs and leaves nothing behind it, so no battle is queued.
		f.AddScriptEncountGaugeUp(100000);
		f.ExecFieldScript();
		Assert.Equal(-1, f.GetFirstScriptId());
	}

	[Fact]
	public void MessagesWaitForThePush() {
		AppData a = NewField();
		Frames(120);
		FieldForm f = a.frmField_;
		f.AddScriptMessage("hello");
		f.AddScriptMessagePush();
		Assert.Contains("hello", Frames(30));
		// Step 7 waits at the head until SELECT is pressed. Two more frames then clear it.
		Assert.Equal(7, f.GetFirstScriptId());
		Canvas.GetInstance().SetKeypadState(Canvas.KEY_SELECT);
		Frames(1);
		Canvas.GetInstance().SetKeypadState(0);
		Frames(2);
		Assert.Equal(-1, f.GetFirstScriptId());
	}

	[Fact]
	public void StatusBoxTakesValuesAndSkipSnaps() {
		AppData a = NewField();
		FieldUnit u = a.myGroup_.units_[0];
		StatusBox sb = u.GetStatusBox();
		Assert.Equal(100, sb.status_[StatusBox.STATUS_HP]);
		u.fighter_.SubStatus(0, 40);
		// Skip sets the box to the fighter's current HP at once, 100 - 40 = 60, without the easing
		// frames.
		sb.Skip();
		Assert.Equal(60, sb.status_[StatusBox.STATUS_HP]);
	}

	[Fact]
	public void NewAilmentIsAnnouncedOnce() {
		AppData a = NewField();
		// Flag 2048 on skill 0 makes its enchant one that the status box announces. The first
		// Update queues one step, and the second finds it already announced and adds nothing.
		a.skillData_[0].flag_ = 2048;
		FieldUnit u = a.myGroup_.units_[0];
		u.fighter_.AddEnchant(null, 0, 1, -1, null);
		Vector script = Get<Vector>(a.frmField_, "script_");
		int queued = script.Size();
		u.GetStatusBox().Update();
		Assert.Equal(queued + 1, script.Size());
		u.GetStatusBox().Update();
		Assert.Equal(queued + 1, script.Size());
		Assert.True(a.CheckAlreadyEvent(469));
		Assert.False(a.CheckAlreadyEvent(470));
	}

	[Fact]
	public void BattleHandsTheFieldBack() {
		AppData a = NewField();
		Frames(120);
		FieldForm f = a.frmField_;
		f.AddScriptBattle();
		f.AddScriptSe(9);
		Frames(1);
		// The battle takes the player's group as group 0 and the stage's creature as group 1.
		// SELECT ends it, the field becomes current again, and the queued sound step has run.
		Assert.Same(a.frmBattle_, FormManager.GetInstance().GetForm(0));
		Assert.Same(a.myGroup_, a.frmBattle_.groups_[0]);
		Assert.Equal("Bat", a.frmBattle_.groups_[1].GetMainUnit().GetNameP());
		Canvas.GetInstance().SetKeypadState(Canvas.KEY_SELECT);
		Frames(1);
		Canvas.GetInstance().SetKeypadState(0);
		Frames(2);
		Assert.Same(f, FormManager.GetInstance().GetForm(0));
		Assert.Equal(-1, f.GetFirstScriptId());
	}

	[Fact]
	public void StepsAddedWhileAStepRunsGoBeforeTheRestInOrder() {
		AppData a = NewField();
		FieldForm f = a.frmField_;
		// A turn limit of 1 makes the passage of one turn a lost field.
		a.field_.stage_.turnLimit_ = 1;
		f.ClearScript();
		f.AddScriptPassgeTurn();
		f.AddScriptSe(9);
		f.ExecFieldScript();
		f.AddScriptAltitude(5);
		// The lost turn (41) put its wait-box (40), wait (2) and result (42) before the se (11);
		// the altitude (14), added after the call, goes last.
		Assert.Equal("41,40,2,42,11,14", Ids(f));
	}

	[Fact]
	public void RemoveScriptTakesEveryEntryOfTheId() {
		AppData a = NewField();
		FieldForm f = a.frmField_;
		f.ClearScript();
		f.AddScriptWait(1); f.AddScriptWait(1); f.AddScriptSe(9); f.AddScriptWait(1); f.AddScriptSe(7);
		// All three waits go, and both sound steps stay in order.
		f.RemoveScript(2);
		Assert.Equal("11,11", Ids(f));
	}

	[Fact]
	public void WaitHoldsTheQueueForItsFrames() {
		AppData a = NewField();
		FieldForm f = a.frmField_;
		f.ClearScript();
		f.AddScriptWait(3);
		f.AddScriptSe(9);
		for(int i = 0; i < 3; i++) f.ExecFieldScript();
		// The three calls use up the wait's frames. The fourth pops the wait and runs the sound
		// step in the same call.
		Assert.Equal("2,11", Ids(f));
		f.ExecFieldScript();
		Assert.Equal("", Ids(f));
	}

	[Fact]
	public void NoticeShowsForItsFramesThenTheQueueGoesOn() {
		AppData a = NewField();
		Frames(120);
		FieldForm f = a.frmField_;
		f.ClearScript();
		f.AddScriptNotice("Hi", false, 5);
		f.AddScriptSe(9);
		// The notice stays at the head for NOTICE_FRAMES drawn frames, and one more frame removes
		// it and runs the sound step.
		Assert.Contains("Hi", Frames(1));
		Assert.Contains("Hi", Frames(FieldForm.NOTICE_FRAMES - 1));
		Assert.Equal(FieldForm.SCR_NOTICE, f.GetFirstScriptId());
		Assert.DoesNotContain("Hi", Frames(1));
		Assert.Equal(-1, f.GetFirstScriptId());
	}

	[Fact]
	public void CameraAndCellJumpEaseOverTheirFramesOntoTheTarget() {
		AppData a = NewField(WIDE);
		FieldForm f = a.frmField_;
		f.ClearScript();
		int x0 = Get<int>(f, "camX_"), y0 = Get<int>(f, "camY_");
		int[] t = (int[])f.GetCameraPosition(288 + FieldForm.VIEW_W / 4, 400 - 20).Clone();
		// 141 px at speed 100 take 7 frames; the jump's 273 px take 13.
		f.AddScriptCamera(288, 400);
		// Each frame k eases from the start toward the target by Graph.Easing over 7 frames with
		// 80. After frame 7 the step is gone.
		for(int k = 1; k <= 7; k++) {
			f.ExecFieldScript();
			Assert.Equal(Graph.Easing(x0, t[0], 7, k, 80), Get<int>(f, "camX_"));
			Assert.Equal(Graph.Easing(y0, t[1], 7, k, 80), Get<int>(f, "camY_"));
		}
		Assert.Equal(-1, f.GetFirstScriptId());
		// The jump moves the unit from (0, 16) to the center of cell (9, 1) over 13 frames with
		// the same easing.
		int[] c = Field.GetCellCenter(9, 1);
		f.AddScriptCellJump(c[0], c[1]);
		for(int k = 1; k <= 13; k++) {
			f.ExecFieldScript();
			Assert.Equal(Graph.Easing(0, c[0], 13, k, 80), Get<int>(f, "unitX_"));
			Assert.Equal(Graph.Easing(16, c[1], 13, k, 80), Get<int>(f, "unitY_"));
		}
		Assert.Equal(-1, f.GetFirstScriptId());
	}

	[Fact]
	public void StatusValuesEaseOverTheFramesAndTheDurabilityRowFollowsHp() {
		AppData a = NewField();
		Fighter ken = a.myGroup_.units_[0].fighter_;
		StatusBox sb = a.myGroup_.units_[0].GetStatusBox();
		ken.SubStatus(0, 40);
		Frames(1);
		// After one frame the shown HP is on its way from 100 to 60, so it lies strictly between
		// them.
		Assert.InRange(sb.status_[StatusBox.STATUS_HP], 61, 99);
		// No durability row is drawn while HP is above 0.
		Assert.DoesNotContain("80/80", Frames(30));
		Assert.Equal(60, sb.status_[StatusBox.STATUS_HP]);
		// HP 0: the other 30 come off the airplane, and its row replaces HP's.
		ken.SubStatus(0, 90);
		string text = Frames(60);
		Assert.Equal(50, sb.status_[StatusBox.STATUS_DURABILITY]);
		Assert.Contains("50/80", text);
	}

	[Fact]
	public void EffectsAndShocksLastTheirLengthsInDrawnFrames() {
		AppData a = NewField();
		StatusBox sb = a.myGroup_.units_[0].GetStatusBox();
		Func<bool> shaking = () => sb.shockFrame_ != -1, flashing = () => sb.effType_ != StatusBox.EFFTYPE_NONE;
		// Damage shakes the box on frames 1..10 and flashes for 15.
		sb.Effect(StatusBox.EFFTYPE_DAMAGE, null);
		// Lasts counts the frames while each condition holds. The flash's remaining 4 frames
		// follow the 11 frames of shaking.
		Assert.Equal(11, Lasts(shaking));
		Assert.Equal(15 - 11, Lasts(flashing));
		sb.Shock(0);
		// A shock without the damage flash shakes for 6 frames, aura flashes for 35, a lunch for
		// 50, and a skill shows its name for 30.
		Assert.Equal(6, Lasts(shaking));
		sb.Effect(StatusBox.EFFTYPE_AURA, null);
		Assert.Equal(35, Lasts(flashing));
		sb.Effect(StatusBox.EFFTYPE_LUNCH, a.itemData_[0]);
		Assert.Equal(50, Lasts(flashing));
		sb.Effect(StatusBox.EFFTYPE_SKILL, a.skillData_[0]);
		Assert.Contains("Dash", Frames(30));
		Assert.DoesNotContain("Dash", Frames(1));
	}

	[Fact]
	public void FoggedChipHidesWhatStandsOnIt() {
		AppData a = NewField();
		a.mapEventData_ = new MapEventData[]{ new MapEventData{ type_ = MapEventData.TYPE_CHARA, chara_ = 1 } };
		FieldChip mc = a.field_.mapchips_[1][1];
		mc.eventId_ = 100;
		mc.blind_ = 100;
		Frames(1);
		// A drawn character entry has 1 at index 1 and a positive value at index 14. blind_ 100
		// keeps it out of the sort list, and 0 lets it in.
		Predicate<int[]> aki = o => o[1] == 1 && o[14] > 0;
		Assert.DoesNotContain(Get<List<int[]>[]>(a, "zsort_")[0], aki);
		mc.blind_ = 0;
		Frames(1);
		Assert.Contains(Get<List<int[]>[]>(a, "zsort_")[0], aki);
	}
}
