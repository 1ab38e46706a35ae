namespace form {

using System.Collections.Generic;
using System.Linq;
using data;
using game;
using game.field;
using java.lang;
using java.util;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;

/// <summary>
/// The field screen's own declarations: the ids, states, fields and the form's frame.
/// </summary>
public partial class FieldForm : MyFormBase {
	public const int ID = 3;

	public const int SCR_CAMERA = 13;
	public const int SCR_ALTITUDE = 14;
	public const int SCR_EVENTMODE = 15;
	public const int SCR_NOTICE = 17;
	public const int SCR_GETITEM = 18;
	public const int SCR_BATTLE = 19;
	public const int SCR_MAPEVENT_STATE = 21;
	public const int SCR_COMMAND_BOX = 22;
	public const int SCR_RANDOMEVENT_UNIT = 23;
	public const int SCR_FIGHTER_STATE = 24;
	public const int SCR_SCREEN_EFFECT = 25;
	public const int SCR_ADD_ENCHANT = 26;
	public const int SCR_DEL_ENCHANT = 27;
	public const int SCR_OPEN_MAPCHIP = 28;
	public const int SCR_ENCOUNT_GAUGE_UP = 29;
	public const int SCR_RAID_ENEMY = 30;
	public const int SCR_ENCHANT = 31;
	public const int SCR_PICK_ITEM = 33;
	public const int SCR_FOCUS = 34;
	public const int SCR_ADV_EVENT = 35;
	public const int SCR_STATE = 36;
	public const int SCR_ADD_AURAGAUGE = 37;
	public const int SCR_BIND_EVENT = 38;
	public const int SCR_CHIP_SCRIPT = 39;
	public const int SCR_WAIT_CMDBOX = 40;
	public const int SCR_PASSAGE_TURN = 41;
	public const int SCR_CHANGE_RESULT = 42;
	public const int SCR_RESCUE = 43;
	public const int SCR_CELL_JUMP = 44;
	public const int SCR_CHECKPOINT = 45;
	public const int SCR_CONTACT = 46;
	public const int SCR_CONTACT_MAP = 47;
	public const int SCR_CONTACT_GIFT = 48;

	public const int RESULT_WIN = 0;
	public const int STATE_IDLE = 0;
	public const int STATE_COMMAND = 1;
	public const int STATE_UNIT_MOVED = 2;
	public const int STATE_RESULT = 4;
	public const int STATE_EVENT = 5;
	public const int EVTMODE_DICE = 1;
	public const int EVTMODE_DICE_ROLLING = 2;
	public const int EVTMODE_TARGET = 3;
	public const int CMDBOX_HEIGHT = 50;
	public static int[][] ARROW_OFFSET = new int[][]{new int[]{1, -2}, new int[]{2, 0}, new int[]{-1, 2}, new int[]{-2, 0}};
	public const int VIEW_X = 0;
	public const int VIEW_Y = StatusBox.HEIGHT;
	public const int VIEW_W = 240;
	public const int VIEW_H = 400 - StatusBox.HEIGHT - CMDBOX_HEIGHT;
	// Frames a notice banner stays up.
	public const int NOTICE_FRAMES = 45;
	// Frames a settled dice stays in view before its result is taken.
	public const int DICE_SHOW_FRAMES = 20;
	// Milliseconds the target gauge spends on each of its slots.
	public const int TARGET_SLOT_MS = 50;
	// Frames the radar's warning stays up after it restarts.
	public const int RADAR_NOTICE_FRAMES = 60;
	// What each cell moved adds to the encounter gauge.
	public const int ENCOUNT_PER_CELL = 100;
	// The touch id of the field's camera-drag area.
	public const int TOUCH_CAMERA = 19;
	// The tag UpdateDice gives the paid lock-pick dialog.
	public const int PICK_DIALOG_TAG = 8005;
	// The event mode the unlock (dice state 5) ends in.
	public const int EVTMODE_JUDGE_SUCCESS = 4;
	// Keys in AppData.DIRECT1's order.
	static readonly int[] DIRECT_KEYS = new int[]{Canvas.KEY_UP, Canvas.KEY_RIGHT, Canvas.KEY_DOWN, Canvas.KEY_LEFT};

	/// <summary>
	/// The field's background image.
	/// </summary>
	public class FieldImage {
		public Image Image;
	}

	Vector script_;
	Vector eventBackupScript_;
	int insertScriptIndex_ = -1;
	int unitX_, unitY_, unitH_, unitDir_;
	FieldUnit unit_;
	bool unitVisible_ = true;
	int camX_, camY_;
	Field field_;
	FieldGroup myGroup_;
	CommandBox cmdBox_;
	Card card_;
	FieldChip battleChip_;
	FieldChip eventChip_;
	int eventMode_, eventState_, frame_, state_;
	int[][] eventDiceTable_;
	float[] diceObject_;
	int diceNumber_, diceBound_, diceFrame_, diceState_, diceRolling_, diceRevise_;
	int judgeDiceTerms_, judgeDicePicking_;
	bool judgeDiceForceSuccess_, succeedEvent_;
	int eventTarget_;
	long eventTargetBeginTime_;
	long eventTargetOnKeyTime_ = -1;
	int[] eventTargetGauge_;
	int[][] distMap_;
	int distMapBeginX_ = int.MinValue, distMapBeginY_ = int.MinValue;
	List<FieldChip[]>[][] routeMap_;
	int[] moveBeginPosition_;
	int moveDist_;
	Vector moveRoute_;
	object moveDirection_, activeUnit_, menu_, viewScreen_;
	string noticeText_;
	bool noticeWarn_;
	DataPack noticeData_;
	int noticeDataNum_, noticeFrame_;
	int bgm_;
	int screenEffectType_, screenEffectFrame_;
	int encountGauge_, encountNum_;
	bool encountUp_, passageTurn_;
	int result_, resultFrame_;
	Vector resultFireworks_;
	List<OtherTeam> otherTeams_;
	int fukidashiVisibleFrame_, loopCounter_;
	FieldImage offField_;
	int rader_;
	Vector raderObjects_;
	FieldChip[] raderChips_;
	int raderNoticeNum_, raderNoticeFrame_, raderNoticeDist_;
	Vector3f touchCameraSpeed_, touchCameraDecimal_;
	int[] getCameraPosition_result = new int[2];
	StatusBox[] statusBoxes_ = new StatusBox[0];

	public FieldForm() : base(ID) {
	}

	/// <summary>
	/// The text with <0>, <1>... filled from the tab-separated arguments.
	/// </summary>
	public string LT(string text, string tabArgs) {
		return StringUtil.Replace(text, tabArgs);
	}

	public string Replace(string tmpl, string tabArgs) {
		return LT(tmpl, tabArgs);
	}

	/// <summary>
	/// A money amount with thousands separators.
	/// </summary>
	public string YEN(int v) {
		return v.ToString("#,0");
	}

	public void ChangeState(int state) {
		state_ = state;
	}

	/// <summary>
	/// Whether the revive button shows on an escaping unit's box: only while the player may command.
	/// </summary>
	public bool SpecialButtonEnable {
		get { return state_ == STATE_COMMAND && IsCmdBoxEnable(); }
	}

	/// <summary>
	/// A camera drag: the drag value (pixels moved, x in the low 16 bits, y in the high) becomes
	/// the camera's speed, which inertialCameraMove spends.
	/// </summary>
	public void OnTouchCamera(int type, int value, TouchEvent e) {
		touchCameraSpeed_.Set(-(short)(value & 0xffff), 0, -(short)(value >> 16));
	}

	/// <summary>
	/// Takes the field AppData holds: the party's group with its status boxes, the command box, the
	/// unit on the start and the camera on it, then queues the opening.
	/// </summary>
	public override bool Init() {
		field_ = apdat_.field_;
		script_ = new Vector();
		eventBackupScript_ = new Vector();
		moveRoute_ = new Vector();
		raderObjects_ = new Vector();
		otherTeams_ = new List<OtherTeam>();
		touchCameraSpeed_ = new Vector3f();
		touchCameraDecimal_ = new Vector3f();
		offField_ = new FieldImage();
		int w = field_.GetWidth();
		int h = field_.GetHeight();
		distMap_ = new int[h][];
		routeMap_ = new List<FieldChip[]>[h][];
		for(int i = 0; i < h; i++) {
			distMap_[i] = new int[w];
			routeMap_[i] = new List<FieldChip[]>[w];
		}
		distMapBeginX_ = int.MinValue;
		insertScriptIndex_ = -1;
		eventTargetOnKeyTime_ = -1;
		myGroup_ = apdat_.myGroup_;
		unit_ = myGroup_.GetMainUnit();
		statusBoxes_ = new StatusBox[myGroup_.units_.Length];
		for(int i = 0; i < statusBoxes_.Length; i++) {
			statusBoxes_[i] = new StatusBox(i);
			statusBoxes_[i].SetUnit(myGroup_.units_[i]);
			if(myGroup_.units_[i] != null) {
				myGroup_.units_[i].statusBox_ = statusBoxes_[i];
			}
		}
		cmdBox_ = new CommandBox();
		ResetRaderChips();
		int[] c = Field.GetCellCenter(field_.start_.xi_, field_.start_.yi_);
		unitX_ = c[0];
		unitY_ = c[1];
		unitH_ = 0;
		SetCursor();
		ChangeState(STATE_IDLE);
		encountGauge_ = 0;
		encountNum_ = 0;
		// The form serves every field: the last field's event, ended by its goal, is not carried over.
		ChangeEventMode(0);
		AddScriptNotice(field_.stage_.name_, false);
		AddScriptAltitude(5);
		AddScriptCommandBox(0, 1, 1);
		if(field_.quest_ != null) {
			AddScriptMessage(field_.quest_.data_.name_);
		}
		AddScriptLanding();
		return true;
	}

	/// <summary>
	/// Back from a battle (the encounter count goes up and the gauge starts again) or from the
	/// lock-pick dialog (on a casket, a yes with the medals pays them and opens the lock); the
	/// queue goes on.
	/// </summary>
	public override bool Resume() {
		if(encountUp_) {
			encountNum_++;
			encountGauge_ = 0;
		}
		encountUp_ = false;
		if(dialog_ != null && dialog_.tag_ == PICK_DIALOG_TAG) {
			// Only a casket's judged dice takes the pick; on another dice the answer changes nothing.
			bool casket = eventMode_ == EVTMODE_DICE_ROLLING;
			if(casket && dialog_.yes_ && apdat_.GetMedal() >= dialog_.price_) {
				apdat_.medal_ -= dialog_.price_;
				Counter.CountUp(Counter.Type.Picking);
				diceState_ = 5;
				diceFrame_ = 0;
			}
			else if(casket && dialog_.yes_) {
				AddScriptMessage("青空币不足");
			}
			dialog_ = null;
		}
		for(int i = 0; i < statusBoxes_.Length; i++) {
			statusBoxes_[i].Skip();
		}
		return true;
	}

	public override bool Update() {
		loopCounter_++;
		frame_++;
		raderNoticeFrame_++;
		bool push = canvas_.CheckKeyPulse(Canvas.KEY_SELECT);
		if(noticeText_ != null && ++noticeFrame_ >= NOTICE_FRAMES) {
			noticeText_ = null;
		}
		fukidashiVisibleFrame_ = CheckFukidashiVisible() ? fukidashiVisibleFrame_ + 1 : 0;
		ExecFieldScript();
		if(formMan_.GetForm(0) != this) {
			return true;
		}
		cmdBox_.Update(push);
		if(push) {
			OnKeyDown(Canvas.KEY_SELECT);
		}
		if(state_ == STATE_COMMAND && IsCmdBoxEnable()) {
			UpdateCommand();
		}
		else if(state_ == STATE_UNIT_MOVED && script_.Size() == 0) {
			UpdateRoute();
		}
		else if(state_ == STATE_EVENT) {
			UpdateEvent(push);
		}
		else if(state_ == STATE_IDLE && script_.Size() == 0) {
			// A move and its event are done: back to the command state.
			AddScriptLanding();
		}
		else if(state_ == STATE_RESULT && push) {
			// The field has ended: its terms are checked and the game saved.
			apdat_.EndField();
			formMan_.ChangeCurrentForm(apdat_.frmTitle_);
			return true;
		}
		if(eventMode_ == EVTMODE_DICE || eventMode_ == EVTMODE_DICE_ROLLING) {
			UpdateDice();
		}
		if(loopCounter_ % GetRaderSpeed() == 0) {
			UpdateRader();
		}
		inertialCameraMove();
		foreach(FieldChip mc in field_.cellList_) {
			mc.Update();
		}
		for(int i = 0; i < statusBoxes_.Length; i++) {
			statusBoxes_[i].Update();
		}
		return true;
	}

	/// <summary>
	/// The command state: a card chosen starts the move selection; the second soft key offers the
	/// unit's field skills, one chosen is used, cancel goes back to the cards.
	/// </summary>
	void UpdateCommand() {
		object chosen = cmdBox_.Select(canvas_);
		if(cmdBox_.mode_ == CommandBox.MODE_COMMAND) {
			if(chosen != null) {
				MoveSelectMode((Card)chosen, null);
			}
			else if(canvas_.CheckKeyPulse(Canvas.KEY_SOFT2)) {
				cmdBox_.skills_ = GetFieldSkills(unit_.fighter_);
				if(cmdBox_.skills_.Length > 0) {
					cmdBox_.SetMode(CommandBox.MODE_SKILL, true);
				}
			}
		}
		else if(cmdBox_.mode_ == CommandBox.MODE_SKILL) {
			if(chosen != null) {
				SkillData skill = (SkillData)chosen;
				cmdBox_.skill_ = skill;
				BattleTarget target = null;
				if(skill.target_ != -1) {
					target = new BattleTarget();
					foreach(FieldUnit u in myGroup_.units_) {
						if(u != null && u.IsExistFront()) {
							target.units_.AddElement(u);
						}
					}
				}
				ExecuteSkill(unit_, skill, null, target);
			}
			else if(canvas_.CheckKeyPulse(Canvas.KEY_SOFT1)) {
				cmdBox_.SetMode(CommandBox.MODE_COMMAND, true);
			}
		}
	}

	/// <summary>
	/// The pilot's skills that have a field cost (ExecuteSkill reads fuels_[0]).
	/// </summary>
	SkillData[] GetFieldSkills(Fighter f) {
		List<SkillData> list = new List<SkillData>();
		foreach(SkillData sd in apdat_.skillData_) {
			if(sd != null && sd.fuels_.Length > 0 && f.pilot_ != null
					&& sd.id_ < f.pilot_.skillLevel_.Length && f.pilot_.skillLevel_[sd.id_] > 0) {
				list.Add(sd);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// The move selection: a direction key walks the cursor one chip along the routes MakeRoute
	/// found (the opposite of the last step walks back), confirm takes a whole route, cancel goes
	/// back to the command state.
	/// </summary>
	void UpdateRoute() {
		for(int d = 0; d < DIRECT_KEYS.Length; d++) {
			if(canvas_.CheckKeyPulse(DIRECT_KEYS[d])) {
				StepCursor(d);
			}
		}
		if(canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
			DecideRoute();
		}
		else if(canvas_.CheckKeyPulse(Canvas.KEY_SOFT1)) {
			ReturnToMoveBegin();
			moveRoute_.RemoveAllElements();
			card_ = null;
			cmdBox_.SetVisible(true);
			ChangeState(STATE_COMMAND);
		}
	}

	void StepCursor(int d) {
		int n = moveRoute_.Size();
		if(n > 0 && ((JInteger)moveRoute_.LastElement()).IntValue() == (d + 2) % 4) {
			moveRoute_.RemoveElementAt(n - 1);
		}
		else {
			int[] cell = Field.GetCellLocation(unitX_, unitY_);
			if(field_.GetMapChip(cell[0] + AppData.DIRECT1[d][0], cell[1] + AppData.DIRECT1[d][1]) == null) {
				return;
			}
			moveRoute_.AddElement(new JInteger(d));
			if(!IsRoute(GetWalk(), false)) {
				moveRoute_.RemoveElementAt(n);
				return;
			}
		}
		List<FieldChip> walk = GetWalk();
		FieldChip mc = walk[walk.Count - 1];
		int[] c = Field.GetCellCenter(mc.xi_, mc.yi_);
		SetUnitPosition(c[0], c[1]);
	}

	/// <summary>
	/// The chips from where the move began along moveRoute_.
	/// </summary>
	List<FieldChip> GetWalk() {
		List<FieldChip> walk = new List<FieldChip>();
		int xi = moveBeginPosition_[2];
		int yi = moveBeginPosition_[3];
		walk.Add(field_.mapchips_[yi][xi]);
		for(int i = 0; i < moveRoute_.Size(); i++) {
			int d = ((JInteger)moveRoute_.ElementAt(i)).IntValue();
			xi += AppData.DIRECT1[d][0];
			yi += AppData.DIRECT1[d][1];
			walk.Add(field_.mapchips_[yi][xi]);
		}
		return walk;
	}

	void ReturnToMoveBegin() {
		SetUnitPosition(moveBeginPosition_[0], moveBeginPosition_[1]);
		unitDir_ = moveBeginPosition_[4];
	}

	/// <summary>
	/// Whether walk begins some route of routeMap_ (whole: is one that ends where walk ends).
	/// </summary>
	bool IsRoute(List<FieldChip> walk, bool whole) {
		FieldChip last = walk[walk.Count - 1];
		IEnumerable<List<FieldChip[]>> lists = whole ? new List<FieldChip[]>[]{routeMap_[last.yi_][last.xi_]} : routeMap_.SelectMany(row => row);
		foreach(List<FieldChip[]> routes in lists) {
			if(routes == null) {
				continue;
			}
			foreach(FieldChip[] r in routes) {
				if(r.Length < walk.Count || (whole && r.Length != walk.Count)) {
					continue;
				}
				int i = 0;
				while(i < walk.Count && r[i] == walk[i]) {
					i++;
				}
				if(i == walk.Count) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The unit goes back to where it began and moves along the route chip by chip (script 0),
	/// opens the fog within the stage's range of where it ends (28), pays the move's fuel (32),
	/// raises the encounter gauge (29), enters the event of the chip reached (1) and then passes
	/// the turn (41), so a turn limit's result is the last thing run.
	/// </summary>
	void DecideRoute() {
		List<FieldChip> walk = GetWalk();
		if(!IsRoute(walk, true)) {
			return;
		}
		ReturnToMoveBegin();
		ChangeState(STATE_IDLE);
		AddScriptCommandBox(0, 1, 1);
		int cells = 0;
		for(int i = 1; i < walk.Count; i++) {
			int[] c = Field.GetCellCenter(walk[i].xi_, walk[i].yi_);
			AddScriptMove(c[0], c[1], -1);
			if(walk[i].IsCell()) {
				cells++;
			}
		}
		FieldChip end = walk[walk.Count - 1];
		List<FieldChip> fog = new List<FieldChip>();
		foreach(FieldChip mc in field_.cellList_) {
			if(mc.blind_ != 0 && field_.InSight(mc, end)) {
				fog.Add(mc);
			}
		}
		AddScriptOpenMapChip(fog.ToArray(), true);
		AddScriptConsumeFuelMove();
		AddScriptEncountGaugeUp(cells * ENCOUNT_PER_CELL);
		AddScriptEvent();
		AddScriptPassgeTurn();
	}

	/// <summary>
	/// An event entered (script 1): its steps are queued on the emptied queue; the dice and the
	/// target gauge lead from one mode to the next (a settled dice shows until the confirm key or
	/// DICE_SHOW_FRAMES); once the queue is empty the saved one goes on.
	/// </summary>
	void UpdateEvent(bool push) {
		if(eventMode_ == 0) {
			if(eventState_ == 0) {
				eventState_ = 1;
				StartEvent();
			}
			else if(script_.Size() == 0) {
				ChangeEventMode(0);
				script_ = eventBackupScript_;
				eventBackupScript_ = new Vector();
				ChangeState(STATE_IDLE);
			}
		}
		else if(eventMode_ == EVTMODE_DICE && diceState_ == 3 && (push || diceFrame_ >= DICE_SHOW_FRAMES)) {
			AddScriptMessage(apdat_.randomEventData_[eventDiceTable_[diceNumber_][0]].comments_[0]);
			ChangeEventMode(EVTMODE_TARGET);
		}
		else if(eventMode_ == EVTMODE_TARGET) {
			if(eventState_ == 0 && script_.Size() == 0) {
				eventTargetOnKeyTime_ = -1;
				eventState_ = 1;
			}
			else if(eventState_ == 1 && eventTargetOnKeyTime_ != -1) {
				HitTargets();
			}
		}
		else if(eventMode_ == EVTMODE_DICE_ROLLING && diceState_ == 3 && (push || diceFrame_ >= DICE_SHOW_FRAMES)) {
			EndJudge(diceNumber_ + 1 >= judgeDiceTerms_);
		}
		else if(eventMode_ == EVTMODE_JUDGE_SUCCESS) {
			EndJudge(true);
		}
	}

	void StartEvent() {
		int id = eventChip_.GetEventId();
		if(id == 4 || id == 5 || id == 6) {
			AddScriptEventMode(EVTMODE_DICE);
		}
		else if(id == 8) {
			AddScriptPickItem();
			AddScriptEraseEvent();
		}
		else if(id == FieldChip.EVENT_GOAL) {
			AddScriptGoal();
		}
		else if(id == FieldChip.EVENT_FIGHT && eventChip_.group_ != null) {
			AddScriptBattle(eventChip_, null);
			AddScriptMapEventState(MapEventData.STATE_FINISH);
		}
		else if(id >= 100) {
			MapEventData ev = apdat_.mapEventData_[id - 100];
			if(ev.type_ == MapEventData.TYPE_CASKET) {
				judgeDiceTerms_ = ev.dice_;
				judgeDicePicking_ = 0;
				judgeDiceForceSuccess_ = ev.Check(MapEventData.FLAG_FORCE_SUCCESS);
				AddScriptMessage(ev.GetCaption());
				AddScriptEventMode(EVTMODE_DICE_ROLLING);
				return;
			}
			if(ev.IsBattle()) {
				AddScriptBattle(eventChip_, null);
			}
			if(ev.type_ == MapEventData.TYPE_CHECKPOINT) {
				AddScriptCheckPoint(ev);
				return;
			}
			if(!ev.IsBattle()) {
				if(ev.type_ == MapEventData.TYPE_CHARA) {
					AddScriptMessage(ev.GetCaption());
					AddScriptMessagePush();
				}
				AddScriptChipScript(eventChip_, ev.execsScript_);
			}
			AddScriptMapEventState(MapEventData.STATE_FINISH);
		}
	}

	/// <summary>
	/// The key's time picks the gauge slot, whose value is how many front units the row hits.
	/// </summary>
	void HitTargets() {
		int slot = (int)((eventTargetOnKeyTime_ - eventTargetBeginTime_) / TARGET_SLOT_MS) % eventTargetGauge_.Length;
		eventTarget_ = eventTargetGauge_[slot];
		int[] row = eventDiceTable_[diceNumber_];
		int n = 0;
		for(int i = 0; i < myGroup_.unitList_.Size() && n < eventTarget_; i++) {
			FieldUnit u = (FieldUnit)myGroup_.unitList_.ElementAt(i);
			if(u.IsExistFront()) {
				AddScriptRandomEventUnit(u, row[0], row[1]);
				n++;
			}
		}
		eventTargetOnKeyTime_ = -1;
		ChangeEventMode(0);
		eventState_ = 1;
	}

	/// <summary>
	/// A casket's judge: success gives its item and finishes it, failure runs its failure script.
	/// </summary>
	void EndJudge(bool success) {
		MapEventData ev = apdat_.mapEventData_[eventChip_.GetEventId() - 100];
		if(success) {
			AddScriptGetItem(apdat_.UnpackElements(ev.item_), ev.itemNum_, eventChip_);
			AddScriptMapEventState(MapEventData.STATE_FINISH);
		}
		else {
			AddScriptMessage("开锁失败了…");
			AddScriptChipScript(eventChip_, ev.failureScript_);
		}
		ChangeEventMode(0);
		eventState_ = 1;
	}

	public override void Draw(Graphics g) {
		apdat_.g_ = g;
		DrawField(g, 0, 0);
		for(int layer = 0; layer < 3; layer++) {
			for(int i = 0; i < statusBoxes_.Length; i++) {
				statusBoxes_[i].Draw(g, 0, 0, layer);
			}
		}
		cmdBox_.Draw(g, 0, view_.GetGameHeight() - CMDBOX_HEIGHT);
		if(noticeText_ != null) {
			g.DrawString(noticeText_, VIEW_W / 2, VIEW_Y + 20, 17);
		}
		if(eventMode_ == EVTMODE_DICE || eventMode_ == EVTMODE_DICE_ROLLING) {
			// The face changes every frame until the throw, so only the prompt shows then.
			string dice = diceState_ == 0 ? "按确定键掷骰子" : "骰子 " + (diceNumber_ + 1);
			if(eventMode_ == EVTMODE_DICE_ROLLING) {
				dice += "（" + judgeDiceTerms_ + "以上成功）";
			}
			g.DrawString(dice, VIEW_W / 2, VIEW_Y + VIEW_H / 2, 17);
		}
		if(eventMode_ == EVTMODE_TARGET && eventState_ == 1) {
			g.DrawString("按确定键决定目标", VIEW_W / 2, VIEW_Y + VIEW_H / 2, 17);
		}
		if(raderNoticeNum_ > 0 && raderNoticeFrame_ < RADAR_NOTICE_FRAMES) {
			g.DrawString("雷达反应 " + raderNoticeNum_, VIEW_W - 4, VIEW_Y + 4, 24);
		}
		if(state_ == STATE_RESULT) {
			g.DrawString(result_ == RESULT_WIN ? "任务完成" : "任务失败", VIEW_W / 2, VIEW_Y + VIEW_H / 2, 17);
		}
		// The field under the boxes is the camera's drag area.
		surface.GameView.AddTouch(g, TOUCH_CAMERA, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, 0, null);
	}
}

}
