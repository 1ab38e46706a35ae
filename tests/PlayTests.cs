/*
 * Plays the field as a player would, with keys pressed through the Canvas singleton and the form
 * manager. It covers cards and routes, map events and their dice, drops, battles, skills, the
 * radar and the camera, and checks the resulting state. Play opens a field through
 * FieldTests.NewField and runs it to the command state. Press holds a key for one frame and
 * releases it for one more, and Move chooses a card, walks and confirms. Set and Call reach
 * private fields and methods, so tests that set up the dice, the event tables or the radar
 * directly can check each routine on its own.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;
using java.lang;
using java.util;
using kairo.unity.surface;
using kairo.unity.ui;
using data;
using form;
using game;
using game.field;
using main;
using static FieldTests;

/// <summary>
/// The player's actions on the field (cards and routes, events and their dice, items, battles,
/// skills, the radar and the camera), pressed through FieldForm as the program joins it, and the
/// rules they rest on.
/// </summary>
public class PlayTests : TempDirs {
	// A 4x3 field of cells: start (0,0), a drop (flag 2) at (1,0), a fight at (2,0); (0,1) is free
	// for each test's own event.
	const string PLAY = "Field\t2\t\t0\t1,1,1,1/1,1,1,1/1,1,1,1\t1,0,8,2/2,0,7\t0,0\t9\t0,30,5,1\t0\t-1\t1000000\t;;";
	// A line of cell, way, way, cell over a cell and three empty chips.
	const string LINE = "Line\t1\t\t0\t1,2,2,1/1,0,0,0\t\t0,0\t9\t0,30,5,1\t0\t-1\t\t;;";

	/// <summary>
	/// 120 frames, as in FieldTests, bring the field to the command state.
	/// </summary>
	static AppData Play(string stage = PLAY) {
		AppData a = NewField(stage);
		Frames(120);
		return a;
	}
	/// <summary>
	/// One frame with the key down and one with no key, so two presses in a row each start from a
	/// released key.
	/// </summary>
	static void Press(int key) {
		Canvas.GetInstance().SetKeypadState(key);
		Frames(1);
		Canvas.GetInstance().SetKeypadState(0);
		Frames(1);
	}
	// Card card (1..3) from the command state, the walk, confirm.
	static void Move(int card, params int[] dirs) {
		// Waits 40 frames so the previous move's steps finish. Card 1 presses no right key.
		Frames(40);
		for(int i = 1; i < card; i++) Press(Canvas.KEY_RIGHT);
		Press(Canvas.KEY_SELECT);
		foreach(int d in dirs) Press(d);
		Press(Canvas.KEY_SELECT);
	}
	static void Set(object o, string name, object v) {
		o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, v);
	}
	/// <summary>
	/// Finds public or non-public instance methods. An exception thrown inside comes back wrapped
	/// by Invoke.
	/// </summary>
	static object Call(object o, string name, params object[] args) {
		return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);
	}
	static int[] Cell(FieldForm f) {
		return Field.GetCellLocation(Get<int>(f, "unitX_"), Get<int>(f, "unitY_"));
	}
	/// <summary>
	/// Builds a random event whose message is "Says " plus its id, with the given enchant and flag.
	/// </summary>
	static RandomEventData Random(int id, int enchant, int flag) {
		return new RandomEventData(TestData.Row(id, "Ev" + id, enchant, 0, 10, 1, 5, "Says " + id, "", flag));
	}
	/// <summary>
	/// The row's last five columns are flag, turn count, effects, fuels and target.
	/// </summary>
	static SkillData Skill(int id, int turn, string effects, string fuels, int target, int flag = 0) {
		return new SkillData(TestData.Row(id, "Sk" + id, "c", 0, -1, -1, "u", "up", "e", "ep", "el", flag, turn, effects, fuels, target));
	}
	/// <summary>
	/// Joins the command box's lines with "|" so a test can compare them in one string.
	/// </summary>
	static string Lines(FieldForm f) {
		Vector v = Get<CommandBox>(f, "cmdBox_").lines_;
		string[] s = new string[v.Size()];
		for(int i = 0; i < s.Length; i++) s[i] = (string)v.ElementAt(i);
		return string.Join("|", s);
	}

	[Fact]
	public void CardWalksTheRouteBacktracksCancelsAndMoves() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		Fighter ken = a.myGroup_.units_[0].fighter_;
		// Skill 0 lasts 2 turns with effect "0,-5", so each turn takes 5 from status 0.
		a.skillData_ = new SkillData[]{ Skill(0, 2, "0,-5", "", -1) };
		ken.AddEnchant(null, 0, 1, -1, null);
		Press(Canvas.KEY_RIGHT);
		Press(Canvas.KEY_SELECT);
		// Card 2 is chosen, and the walk starts.
		Assert.Equal(FieldForm.STATE_UNIT_MOVED, Get<int>(f, "state_"));
		// Down reaches (0,1) and right steps on, but left steps straight back, which undoes the
		// step and leaves the unit at (0,1).
		Press(Canvas.KEY_DOWN); Press(Canvas.KEY_RIGHT); Press(Canvas.KEY_LEFT);
		Assert.Equal(new int[]{0, 1}, Cell(f));
		Press(Canvas.KEY_UP); Press(Canvas.KEY_UP);
		Assert.Equal(new int[]{0, 0}, Cell(f));
		// SOFT1 cancels the walk and returns to the command state.
		Press(Canvas.KEY_SOFT1);
		Assert.Equal(FieldForm.STATE_COMMAND, Get<int>(f, "state_"));
		Press(Canvas.KEY_SELECT); Press(Canvas.KEY_DOWN); Press(Canvas.KEY_DOWN); Press(Canvas.KEY_SELECT);
		Frames(60);
		Assert.Equal(new int[]{0, 2}, Cell(f));
		Assert.Equal(1, a.field_.turn_);
		// One turn has passed, so the enchant has taken 5 HP (100 → 95) and counted down from 2 to
		// 1.
		Assert.Equal(95, ken.GetStatus(0));
		// The move's fuel, and nothing heals it back at the turn.
		Assert.Equal(ken.GetStatusLimit(1)[1] - 1, ken.GetStatus(1));
		Assert.Equal(1, ((Fighter.Enchant)ken.enchants_.ElementAt(0)).turn_);
		Assert.Equal(FieldForm.STATE_COMMAND, Get<int>(f, "state_"));
	}

	[Fact]
	public void MovingOpensTheFogWithinRangeAndTheRadarStopsCountingIt() {
		// Fog range 1, and a casket (flag 8) at (2,1).
		AppData a = Play(PLAY.Replace("\t9\t", "\t1\t").Replace("2,0,7", "2,0,7/2,1,3,8"));
		FieldChip casket = a.field_.mapchips_[1][2];
		Move(1, Canvas.KEY_DOWN);
		Frames(60);
		// From (0,1) the casket is two cells away, so it stays fogged, and the radar counts it as
		// 1.
		Assert.Equal(100, casket.blind_);
		Assert.Equal(1, Get<int>(a.frmField_, "raderNoticeNum_"));
		Move(1, Canvas.KEY_RIGHT);
		Frames(60);
		// From (1,1), every chip within 1 opens, including the casket and (1,2), while (3,2) stays
		// fogged.
		Assert.Equal(0, casket.blind_);
		Assert.Equal(0, a.field_.mapchips_[2][1].blind_);
		Assert.Equal(100, a.field_.mapchips_[2][3].blind_);
		Assert.Equal(0, Get<int>(a.frmField_, "raderNoticeNum_"));
	}

	[Fact]
	public void FuelEventsFireOnceEachAsFpFalls() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		a.eventData_[146] = new EventData{ id_ = 146, msg_ = 0, execsScript_ = new int[0][] };
		a.eventData_[147] = new EventData{ id_ = 147, msg_ = 1, execsScript_ = new int[0][] };
		a.eventMsgs_ = new string[]{ "low <0>", "out <0>" };
		Fighter ken = a.myGroup_.units_[0].fighter_;
		// Starting at 12 FP, the low-fuel event 146 fires on the first move and not again on the
		// second.
		ken.status_[1] = 12;
		Move(1, Canvas.KEY_DOWN);
		Move(1, Canvas.KEY_UP);
		ken.status_[1] = 1;
		// At 1 FP the next move fires the out-of-fuel event 147. Each event adds one line after
		// the quest name.
		Move(1, Canvas.KEY_DOWN);
		Frames(60);
		Assert.Equal("First|low Ken|out Ken", Lines(f));
	}

	[Fact]
	public void TurnLimitEndsTheFieldWithResult4() {
		AppData a = Play();
		// With a limit of 1 turn, a single move ends the field with result 4 and the failure text.
		a.field_.stage_.turnLimit_ = 1;
		Move(1, Canvas.KEY_DOWN);
		string text = Frames(60);
		Assert.Equal(FieldForm.STATE_RESULT, Get<int>(a.frmField_, "state_"));
		Assert.Equal(4, Get<int>(a.frmField_, "result_"));
		Assert.Contains("任务失败", text);
	}

	[Fact]
	public void RandomEventChipRollsAndTheKeyTimingPicksTheUnitsHit() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		a.randomEventData_ = new RandomEventData[13];
		a.randomEventData_[12] = Random(12, -1, 0);
		// The chip below the start gets event id 6, which opens a random-event dice.
		a.field_.mapchips_[1][0].eventId_ = 6;
		// Both units start at 10 FP, so any rise shows that the event reached them.
		foreach(FieldUnit u in a.myGroup_.units_) u.fighter_.status_[1] = 10;
		Move(1, Canvas.KEY_DOWN);
		Frames(40);
		Assert.Equal(FieldForm.EVTMODE_DICE, Get<int>(f, "eventMode_"));
		// A yes to the casket's lock pick changes nothing on this dice.
		a.medal_ = 40;
		Press(Canvas.KEY_SOFT2);
		Press(Canvas.KEY_SELECT);
		// On this dice the lock pick costs nothing and does not start the roll.
		Assert.Equal(40, a.medal_);
		Assert.Equal(0, Get<int>(f, "diceState_"));
		Press(Canvas.KEY_SELECT);
		// Frames run until the dice has stopped and the target gauge is up.
		for(int i = 0; i < 300 && Get<int>(f, "eventMode_") != FieldForm.EVTMODE_TARGET; i++) Frames(1);
		Assert.Contains("Says 12", Frames(5));
		// Slot 28 of a two-unit gauge hits both.
		Set(f, "eventTargetBeginTime_", JSystem.CurrentTimeMillis() - 28 * FieldForm.TARGET_SLOT_MS - 25);
		Press(Canvas.KEY_SELECT);
		Frames(60);
		Assert.All(a.myGroup_.units_, u => Assert.True(u.fighter_.GetStatus(1) > 10));
		Assert.Equal(FieldForm.STATE_COMMAND, Get<int>(f, "state_"));
	}

	[Fact]
	public void AccidentDamagePastTheHpTakesTheAirplaneDown() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		a.randomEventData_ = new RandomEventData[]{ Random(0, -1, RandomEventData.FLAG_DAMAGE) };
		Fighter aki = a.myGroup_.units_[1].fighter_;
		f.AddScriptRandomEventUnit(a.myGroup_.units_[1], 0, 200);
		// 200 damage goes past Aki's HP and all of the airplane's durability, so it reaches 0 and
		// Aki falls.
		Assert.Contains("坠落", Frames(40));
		Assert.Equal(0, aki.airplane_.durability_);
		Assert.Equal(Fighter.STATE_FALL, aki.state_);
	}

	[Fact]
	public void EventDiceTablesFollowTheStageAttributeAndTheListedEvents() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		FieldChip mc = a.field_.mapchips_[1][0];
		Set(f, "eventChip_", mc);
		mc.eventId_ = 5;
		Call(f, "InitEventDice");
		// Event id 5 fills the six rows with 28, 24, 21, 23, 22 and 20.
		Assert.Equal(new int[]{28, 24, 21, 23, 22, 20}, Array.ConvertAll(Get<int[][]>(f, "eventDiceTable_"), r => r[0]));
		mc.eventId_ = 4;
		Call(f, "InitEventDice");
		// Event id 4 uses only events 2 and 0.
		Assert.All(Get<int[][]>(f, "eventDiceTable_"), r => Assert.True(r[0] == 2 || r[0] == 0));
		a.randomEventData_ = new RandomEventData[12];
		a.randomEventData_[11] = Random(11, -1, 0);
		// The stage lists event 11 for this attribute. Under event id 6 it takes the last row as
		// {11, 5}, and the first row is {50, 0}.
		a.field_.data_.randomEvents_[0] = new int[][]{ new int[]{11, -1} };
		mc.eventId_ = 6;
		Call(f, "InitEventDice");
		int[][] t = Get<int[][]>(f, "eventDiceTable_");
		Assert.Equal(new int[]{11, 5}, t[5]);
		Assert.Equal(new int[]{50, 0}, t[0]);
	}

	[Fact]
	public void TargetGaugeRisesAndFallsAndABadEventInvertsIt() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		a.randomEventData_ = new RandomEventData[]{ Random(0, -1, 0), Random(1, -1, RandomEventData.FLAG_BAD) };
		Set(f, "eventDiceTable_", new int[][]{ new int[]{0, 0}, new int[]{1, 0} });
		Call(f, "InitEventTarget");
		int[] g = Get<int[]>(f, "eventTargetGauge_");
		// The gauge's length equals the value of FieldForm.SCR_WAIT_CMDBOX.
		Assert.Equal(FieldForm.SCR_WAIT_CMDBOX, g.Length);
		// For a good event (die 0), slots 22 to 35 rise from 0 through 1 to 2 and fall back.
		Assert.Equal("0,1,1,1,1,2,2,2,2,1,1,1,1,0", string.Join(",", new ArraySegment<int>(g, 22, 14)));
		Set(f, "diceNumber_", 1);
		Call(f, "InitEventTarget");
		g = Get<int[]>(f, "eventTargetGauge_");
		// Die 1 picks the bad event, and the same slots are inverted, with 2 at the ends and 0 in
		// the middle.
		Assert.Equal("2,1,1,1,1,0,0,0,0,1,1,1,1,2", string.Join(",", new ArraySegment<int>(g, 22, 14)));
	}

	[Fact]
	public void DiceBouncesFiveTimesThenSlidesToRest() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		Call(f, "InitDice");
		Set(f, "diceState_", 1);
		float[] d = Get<float[]>(f, "diceObject_");
		// d[5] starts the fall, and each change of diceBound_ is a bounce whose slide d[4] is
		// recorded.
		d[5] = 2;
		List<float> slides = new List<float>();
		for(int i = 0; i < 500 && Get<int>(f, "diceState_") == 1; i++) {
			int bound = Get<int>(f, "diceBound_");
			Call(f, "UpdateDice");
			if(Get<int>(f, "diceBound_") != bound) slides.Add(d[4]);
		}
		// The first bounce sets the slide to -5, each later one keeps 80 % of it.
		Assert.Equal(new float[]{-5, -4, -3.2f, -2.56f, -2.048f}, slides.ToArray(), new FloatEq());
		// At rest the height d[2] and the fall d[5] are 0, and the state moves from rolling (1) to
		// stopped (2).
		Assert.Equal(0, d[2]);
		Assert.Equal(0, d[5]);
		Assert.Equal(2, Get<int>(f, "diceState_"));
	}

	[Fact]
	public void JudgePicksStopAtTheTerms() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		Call(f, "InitDice");
		Set(f, "eventMode_", FieldForm.EVTMODE_DICE_ROLLING);
		Set(f, "diceState_", 1);
		Set(f, "diceBound_", 5);
		Set(f, "diceNumber_", 0);
		// The judge needs 4, and five picks are allowed. A small slide keeps the die rolling, so
		// the picks can turn it.
		Set(f, "judgeDiceTerms_", 4);
		Set(f, "judgeDicePicking_", 5);
		Get<float[]>(f, "diceObject_")[4] = 0.05f;
		for(int i = 0; i < 200 && Get<int>(f, "diceState_") != 3; i++) Call(f, "UpdateDice");
		// It stops at die 3, face 4, which meets the terms, with every pick used.
		Assert.Equal(3, Get<int>(f, "diceNumber_"));
		Assert.Equal(0, Get<int>(f, "judgeDicePicking_"));
	}

	[Fact]
	public void ForcedSuccessLandsOnTheTermsFromAnyFace() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		Set(f, "eventMode_", FieldForm.EVTMODE_DICE_ROLLING);
		Set(f, "judgeDiceTerms_", 6);
		// Each starting face from 0 to 5 is tried with forced success on. SELECT starts the roll,
		// and every run must end on die 5, face 6, the terms.
		for(int face = 0; face < 6; face++) {
			Call(f, "InitDice");
			Set(f, "diceNumber_", face);
			Set(f, "judgeDiceForceSuccess_", true);
			Canvas.GetInstance().SetKeypadState(Canvas.KEY_SELECT);
			Call(f, "UpdateDice");
			Canvas.GetInstance().SetKeypadState(0);
			for(int i = 0; i < 500 && Get<int>(f, "diceState_") == 1; i++) Call(f, "UpdateDice");
			Assert.Equal(5, Get<int>(f, "diceNumber_"));
		}
	}

	[Fact]
	public void RoutesCostOnlyCellsAndRefuseADirectStepBack() {
		AppData a = Play(LINE);
		FieldForm f = a.frmField_;
		Press(Canvas.KEY_SELECT);
		List<FieldChip[]>[][] routes = Get<List<FieldChip[]>[][]>(f, "routeMap_");
		// Route lists are indexed by row and then column. The route to (3,0) holds 4 chips, ways
		// included, and the route to (0,1) holds 2.
		Assert.Equal(4, routes[0][3][0].Length);
		Assert.Equal(2, routes[1][0][0].Length);
		Press(Canvas.KEY_SOFT1);
		Press(Canvas.KEY_RIGHT);
		Press(Canvas.KEY_SELECT);
		routes = Get<List<FieldChip[]>[][]>(f, "routeMap_");
		// With card 2, both (0,0) and (0,1) could only be reached by stepping straight back, so
		// neither has a route.
		Assert.Empty(routes[0][0]);
		Assert.Empty(routes[1][0]);
	}

	[Fact]
	public void DistanceMapCountsCellsOnly() {
		AppData a = Play(LINE);
		int[][] d = Get<int[][]>(a.frmField_, "distMap_");
		// Only cells add distance, so the two ways stay at 0 and (3,0) is 1. Empty chips are -1.
		Assert.Equal(new int[]{0, 0, 0, 1}, d[0]);
		Assert.Equal(new int[]{1, -1, -1, -1}, d[1]);
	}

	[Fact]
	public void CharacterEventShowsItsCaptionRunsItsScriptAndIsThenSkipped() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		// The character's script {10, 0, 2} gives 2 of item 0.
		MapEventData ev = new MapEventData{ type_ = MapEventData.TYPE_CHARA, chara_ = 1, execsScript_ = new int[][]{ new int[]{10, 0, 2} } };
		a.mapEventData_ = new MapEventData[]{ ev };
		a.field_.mapchips_[1][0].eventId_ = 100;
		Move(1, Canvas.KEY_DOWN);
		Assert.Contains("Aki的挑战", Frames(40));
		Press(Canvas.KEY_SELECT);
		Frames(30);
		Assert.Equal(2, a.items_[0].stock_);
		Assert.Equal(MapEventData.STATE_FINISH, ev.state_);
		// Going away and back finds the event finished. Its script does not run again, and the
		// field returns to the command state.
		Move(1, Canvas.KEY_UP);
		Move(1, Canvas.KEY_DOWN);
		Frames(40);
		Assert.Equal(2, a.items_[0].stock_);
		Assert.Equal(FieldForm.STATE_COMMAND, Get<int>(f, "state_"));
	}

	[Fact]
	public void CasketFailsItsJudgeThenThePaidPickOpensIt() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		// Terms of 7 cannot be met on a six-faced die, so the first judge fails. Its failure
		// script gives 1 of item 0 and leaves the casket unfound.
		MapEventData ev = new MapEventData{ type_ = MapEventData.TYPE_CASKET, dice_ = 7, item_ = 1000001, itemNum_ = 2,
			failureScript_ = new int[][]{ new int[]{10, 0, 1} } };
		a.mapEventData_ = new MapEventData[]{ ev };
		a.field_.mapchips_[1][0].eventId_ = 100;
		Move(1, Canvas.KEY_DOWN);
		Frames(40);
		Press(Canvas.KEY_SELECT);
		Frames(200);
		Assert.Equal(1, a.items_[0].stock_);
		Assert.Equal(MapEventData.STATE_UNFINDED, ev.state_);
		Move(1, Canvas.KEY_UP);
		Move(1, Canvas.KEY_DOWN);
		Frames(40);
		a.medal_ = 40;
		int picks = KairoService.GetInstance().GetCounter("picking");
		// SOFT2 opens a SubForm to confirm the pick, and SELECT pays 35 medals (40 → 5) and counts
		// one more pick.
		Press(Canvas.KEY_SOFT2);
		Assert.IsType<SubForm>(FormManager.GetInstance().GetForm(0));
		Press(Canvas.KEY_SELECT);
		Frames(120);
		// With the pick, the die ends on 7 and the casket gives 2 of item 1.
		Assert.Equal(7, Get<int>(f, "diceNumber_") + 1);
		Assert.Equal(2, a.items_[1].stock_);
		Assert.Equal(5, a.medal_);
		Assert.Equal(picks + 1, KairoService.GetInstance().GetCounter("picking"));
		Assert.Equal(MapEventData.STATE_FINISH, ev.state_);
	}

	[Fact]
	public void BattleEventHandsOverAndIsFinishedAfter() {
		AppData a = Play();
		MapEventData ev = new MapEventData{ type_ = MapEventData.TYPE_BATTLE };
		a.mapEventData_ = new MapEventData[]{ ev };
		a.field_.mapchips_[1][0].eventId_ = 100;
		Move(1, Canvas.KEY_DOWN);
		Frames(60);
		// The battle event hands over to the battle form, and ending the battle with SELECT marks
		// the event finished.
		Assert.Same(a.frmBattle_, FormManager.GetInstance().GetForm(0));
		Press(Canvas.KEY_SELECT);
		Frames(30);
		Assert.Equal(MapEventData.STATE_FINISH, ev.state_);
	}

	[Fact]
	public void CheckpointEventRunsTheCheckpointStep() {
		AppData a = Play();
		MapEventData ev = new MapEventData{ id_ = 3, type_ = MapEventData.TYPE_CHECKPOINT };
		a.mapEventData_ = new MapEventData[]{ ev };
		a.field_.mapchips_[1][0].eventId_ = 100;
		Move(1, Canvas.KEY_DOWN);
		Frames(150);
		// The checkpoint step writes the event id into save slot 131, as the direct checkpoint
		// test does.
		Assert.Equal(3, (int)a.save_.ints[131]);
		Assert.Equal(MapEventData.STATE_FINISH, ev.state_);
	}

	[Fact]
	public void DropIsPickedUpUnlessDefeated() {
		AppData a = Play();
		FieldChip mc = a.field_.mapchips_[0][1];
		// When opt_[4] is 0, standing on the drop does not pick it up. When it is 1, it is picked
		// up and the chip's event is cleared to -1.
		mc.fieldDropItem_.opt_[4] = 0;
		Move(1, Canvas.KEY_RIGHT);
		Frames(40);
		Assert.Equal(0, a.items_[0].stock_);
		mc.fieldDropItem_.opt_[4] = 1;
		Move(1, Canvas.KEY_LEFT);
		Move(1, Canvas.KEY_RIGHT);
		Frames(90);
		Assert.Equal(1, a.items_[0].stock_);
		Assert.Equal(-1, mc.eventId_);
	}

	[Fact]
	public void FightChipHandsOverWithItsGroup() {
		AppData a = Play();
		FieldGroup group = a.field_.mapchips_[0][2].group_;
		// Card 2 walks two cells right onto the fight at (2,0). Its group becomes battle group 1
		// and is taken off the chip after the battle.
		Move(2, Canvas.KEY_RIGHT, Canvas.KEY_RIGHT);
		Frames(60);
		Assert.Same(group, a.frmBattle_.groups_[1]);
		Press(Canvas.KEY_SELECT);
		Frames(30);
		Assert.Null(a.field_.mapchips_[0][2].group_);
	}

	[Fact]
	public void EncounterGaugeRaidsAtItsMaximumAndTheCountRisesAfter() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		// encount_ {1, 5} makes one move enough to raid. After the battle the count is 1 and the
		// gauge is back to 0.
		a.field_.stage_.encount_ = new int[]{1, 5};
		Move(1, Canvas.KEY_DOWN);
		Frames(120);
		Assert.Same(a.frmBattle_, FormManager.GetInstance().GetForm(0));
		Press(Canvas.KEY_SELECT);
		Assert.Equal(1, Get<int>(f, "encountNum_"));
		Assert.Equal(0, Get<int>(f, "encountGauge_"));
	}

	[Fact]
	public void GoalEndsTheFieldAndTheKeyLeavesForTheTitle() {
		AppData a = Play();
		a.frmTitle_ = new TitleForm();
		FieldChip mc = a.field_.mapchips_[1][0];
		mc.eventId_ = FieldChip.EVENT_GOAL;
		a.field_.goal_ = mc;
		// The goal's script gives 3 of item 1 before the result. SELECT then leaves for the title
		// form.
		a.field_.quest_.data_.goalScript_ = new int[][]{ new int[]{10, 1, 3} };
		Move(1, Canvas.KEY_DOWN);
		Assert.Contains("任务完成", Frames(60));
		Assert.Equal(3, a.items_[1].stock_);
		Press(Canvas.KEY_SELECT);
		Assert.Same(a.frmTitle_, FormManager.GetInstance().GetForm(0));
		// The same form opens the next field with nothing left over from the goal's event.
		a.NewGameField();
		FormManager.GetInstance().ChangeCurrentForm(a.frmField_);
		Frames(120);
		Move(1, Canvas.KEY_RIGHT);
		Frames(90);
		Assert.Equal(1, a.items_[0].stock_);
	}

	[Fact]
	public void RadarWarnsWhenHiddenChestsComeInRange() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		FieldChip mc = a.field_.mapchips_[2][0];
		mc.flag_ = 8;
		mc.blind_ = 100;
		f.ResetRaderChips();
		Assert.Contains("雷达反应 1", Frames(30));
		Assert.True(Get<int>(f, "raderNoticeFrame_") < 30);
	}

	[Fact]
	public void RadarWindowWrapsFromTheLastStepToTheFirst() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		FieldChip mc = a.field_.mapchips_[0][3];
		mc.flag_ = 8;
		mc.blind_ = 100;
		f.ResetRaderChips();
		// Puts the unit on row 0 with the chest three cells away and the radar at step 6.
		Set(f, "unitY_", 6);
		Set(f, "distMap_", new int[][]{ new int[]{0, 1, 1, 1}, new int[4], new int[4] });
		Set(f, "rader_", 6);
		// The first update finds nothing. The next one wraps to the first step, finds the chest,
		// and places its blip at angle 315 to 359.
		f.UpdateRader();
		Assert.Equal(0, Get<Vector>(f, "raderObjects_").Size());
		f.UpdateRader();
		int[] blip = (int[])Get<Vector>(f, "raderObjects_").ElementAt(0);
		Assert.Equal(0, blip[0]);
		Assert.InRange(blip[2], 315, 359);
	}

	[Fact]
	public void SkillFromTheCommandBoxPaysItsCostAndGivesEnchants() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		// Skill 0 costs 10 FP (50 → 40). Effect 17 at 200 scales skill 1's 3 turns to 6 for every
		// unit, and effect 55 refills the guns.
		a.skillData_ = new SkillData[]{ Skill(0, 0, "17,1,1,200/55,1", "10", 0), Skill(1, 3, "", "", -1) };
		a.characters_[0].skillLevel_ = new int[]{1, 0};
		Press(Canvas.KEY_SOFT2);
		Assert.Equal(CommandBox.MODE_SKILL, Get<CommandBox>(f, "cmdBox_").mode_);
		Press(Canvas.KEY_SELECT);
		Assert.Equal(40, a.myGroup_.units_[0].fighter_.GetStatus(1));
		Assert.All(a.myGroup_.units_, u => Assert.Equal(6, ((Fighter.Enchant)u.fighter_.enchants_.ElementAt(0)).turn_));
		Assert.Contains("兵器补充了", Frames(5));
		Frames(60);
		Assert.Equal(CommandBox.MODE_COMMAND, Get<CommandBox>(f, "cmdBox_").mode_);
	}

	[Fact]
	public void SkillTurnsScaleWithAChanceForTheFractionAndTheGunRefillWins() {
		AppData a = Play();
		FieldForm f = a.frmField_;
		// At 150, 3 turns become 4.5. The half turn is granted by chance, so the count is 4 or 5.
		// Effect 71 is also listed, yet the gun refill text still shows.
		SkillData sk = Skill(0, 0, "17,1,1,150/55,1/71,1", "0", 0);
		a.skillData_ = new SkillData[]{ sk, Skill(1, 3, "", "", -1) };
		a.characters_[0].skillLevel_ = new int[]{1, 0};
		BattleTarget t = new BattleTarget();
		t.units_.AddElement(a.myGroup_.units_[1]);
		f.ExecuteSkill(a.myGroup_.units_[0], sk, null, t);
		Assert.InRange(((Fighter.Enchant)a.myGroup_.units_[1].fighter_.enchants_.ElementAt(0)).turn_, 4, 5);
		Assert.Contains("Aki</co>机枪补充了", Frames(3));
	}

	[Fact]
	public void DragMovesTheCameraAndItGlidesToAStop() {
		// A drag as the host gives it, on the field a new game opens.
		BootTests.Boot(TestData.NewDir());
		Application app = BootTests.app_;
		// SELECT on the title starts a new game, and 120 frames bring the field up.
		app.Frame(Canvas.KEY_SELECT);
		for(int i = 0; i < 120; i++) app.Frame(0);
		FieldForm f = AppData.GetInstance().frmField_;
		int y = Get<int>(f, "camY_");
		// Dragging 20 px up moves the camera down by 20 on the next frame.
		app.Touch(120, 200, 0, -20);
		app.Frame(0);
		Assert.Equal(y + 20, Get<int>(f, "camY_"));
		for(int i = 0; i < 20; i++) app.Frame(0);
		int stop = Get<int>(f, "camY_");
		// After release the camera keeps gliding past 30 px, then the stored speed reaches 0 and
		// the camera stays put.
		Assert.True(stop > y + 30);
		Assert.Equal(0, Get<Vector3f>(f, "touchCameraSpeed_").GetZ());
		for(int i = 0; i < 5; i++) app.Frame(0);
		Assert.Equal(stop, Get<int>(f, "camY_"));
	}

	/// <summary>
	/// Treats floats within 0.001 as equal. The constant hash keeps every such pair in the same
	/// bucket.
	/// </summary>
	class FloatEq : IEqualityComparer<float> {
		public bool Equals(float x, float y) { return Math.Abs(x - y) < 0.001f; }
		public int GetHashCode(float v) { return 0; }
	}
}
