using System;
using System.Reflection;
using System.Text;
using Xunit;
using java.util;
using kairo.unity.ui;
using data;
using form;
using game;
using game.field;
using main;

/// <summary>
/// Issue 4: the field opens from the title, its script queue, the status boxes and the battle
/// hand-over, run through FieldForm as the program joins it.
/// </summary>
public class FieldTests {
	// A 3x2 field: cells and a way, start (0,0), goal (2,1), dice chips 4/5/6, a drop, a fight.
	const string STAGE = "Bay\t1\t\t0\t1,2,1/1,1,1\t1,0,4/2,0,8/0,1,7/1,1,5/2,1,2\t0,0\t9\t0,30,5,1\t0\t-1\t100001\t1,1";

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
	static ResourceManager Res() {
		ResourceManager r = new ResourceManager();
		r.Load(Encoding.UTF8.GetBytes("seb 200\nimg 1"));
		return r;
	}
	internal static T Get<T>(object o, string name) {
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}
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

	[Fact]
	public void TitleOpensFieldAndReachesCommandState() {
		AppData a = NewField();
		Assert.Same(a.frmField_, FormManager.GetInstance().GetForm(0));
		Assert.Equal(2, a.myGroup_.units_.Length);
		Assert.Equal(80, a.myGroup_.units_[0].fighter_.airplane_.durability_);
		Assert.Equal(50, a.myGroup_.units_[0].fighter_.GetStatus(1));
		string text = Frames(120);
		Assert.Equal(1, Get<int>(a.frmField_, "state_"));
		Assert.Equal(2, Get<CommandBox>(a.frmField_, "cmdBox_").mode_);
		Assert.Contains("100", text);
		Assert.Contains("First", text);
		int[] cam = a.frmField_.GetCameraPosition(Get<int>(a.frmField_, "unitX_") + FieldForm.VIEW_W / 4, Get<int>(a.frmField_, "unitY_") - 20);
		Assert.Equal(cam[0], Get<int>(a.frmField_, "camX_"));
	}

	[Fact]
	public void FogHidesFarChipsAndLinksFollowCells() {
		AppData a = TestData.NewApp();
		a.creatureData_ = new CreatureData[]{ new CreatureData(0, "Bat\tex\t\t0") };
		Field f = new Field(new StageData(0, STAGE.Replace("\t9\t", "\t1\t")), null);
		Assert.Equal(0, f.mapchips_[0][1].blind_);
		Assert.Equal(100, f.mapchips_[1][2].blind_);
		Assert.Equal(new int[]{1, 2}, f.mapchips_[0][0].link_);
		int[] c = Field.GetCellCenter(2, 1);
		Assert.Equal(new int[]{2, 1}, Field.GetCellLocation(c[0], c[1]));
	}

	[Fact]
	public void InsertWhileRunningGoesBeforeTheRest() {
		AppData a = NewField();
		FieldForm f = a.frmField_;
		f.ClearScript();
		f.AddScriptWait(0);
		f.AddScriptSe(5);
		Assert.Equal(2, f.GetFirstScriptId());
		f.RemoveScript(2);
		Assert.Equal(11, f.GetFirstScriptId());
		f.ExecFieldScript();
		Assert.Equal(5, a.se_);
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
		sb.Skip();
		Assert.Equal(60, sb.status_[StatusBox.STATUS_HP]);
	}

	[Fact]
	public void NewAilmentIsAnnouncedOnce() {
		AppData a = NewField();
		a.skillData_[0].flag_ = 2048;
		FieldUnit u = a.myGroup_.units_[0];
		u.fighter_.AddEnchant(null, 0, 1, -1, null);
		u.GetStatusBox().Update();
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
		Assert.Same(a.frmBattle_, FormManager.GetInstance().GetForm(0));
		Assert.Same(a.myGroup_, a.frmBattle_.groups_[0]);
		Assert.Equal("Bat", a.frmBattle_.groups_[1].GetMainUnit().GetNameP());
		Canvas.GetInstance().SetKeypadState(Canvas.KEY_SELECT);
		Frames(1);
		Canvas.GetInstance().SetKeypadState(0);
		Frames(2);
		Assert.Same(f, FormManager.GetInstance().GetForm(0));
		Assert.Equal(9, a.se_);
	}
}
