namespace form {

using System.Collections.Generic;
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
		return StringUtil.Replace(tmpl, tabArgs);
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
		resultFireworks_ = new Vector();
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
	/// Back from a battle: the rest of the queue goes on.
	/// </summary>
	public override bool Resume() {
		encountUp_ = false;
		for(int i = 0; i < statusBoxes_.Length; i++) {
			statusBoxes_[i].Skip();
		}
		return true;
	}

	public override bool Update() {
		loopCounter_++;
		frame_++;
		bool push = canvas_.CheckKeyPulse(Canvas.KEY_SELECT);
		if(noticeText_ != null && ++noticeFrame_ >= NOTICE_FRAMES) {
			noticeText_ = null;
		}
		fukidashiVisibleFrame_ = CheckFukidashiVisible() ? fukidashiVisibleFrame_ + 1 : 0;
		if(state_ == STATE_EVENT && eventMode_ == 0 && script_.Size() == 0) {
			// The event's own steps are the next issue's; the saved queue goes on.
			script_ = eventBackupScript_;
			eventBackupScript_ = new Vector();
			ChangeState(STATE_COMMAND);
		}
		ExecFieldScript();
		if(formMan_.GetForm(0) != this) {
			return true;
		}
		cmdBox_.Update(push);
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

	public override void Draw(Graphics g) {
		apdat_.g_ = g;
		DrawField(g, 0, 0);
		for(int layer = 0; layer < 3; layer++) {
			for(int i = 0; i < statusBoxes_.Length; i++) {
				statusBoxes_[i].Draw(g, i * 60, 0, layer);
			}
		}
		cmdBox_.Draw(g, 0, view_.GetGameHeight() - CMDBOX_HEIGHT);
		if(noticeText_ != null) {
			g.DrawString(noticeText_, VIEW_W / 2, VIEW_Y + 20, 17);
		}
		if(eventMode_ == EVTMODE_DICE || eventMode_ == EVTMODE_DICE_ROLLING) {
			g.DrawString("骰子 " + (diceNumber_ + 1), VIEW_W / 2, VIEW_Y + VIEW_H / 2, 17);
		}
	}
}

}
