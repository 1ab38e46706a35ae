/*
 * Holds one random event definition read from a tab-separated row, plus its per-game discovery
 * state. The row constructor caches the shared AppData instance and calls Load. NewGame resets the
 * state, and ChangeState tracks discovery and raises new_ on the first find. Serialize and
 * Deserialize save and restore only state_ and new_, in matching order, while every other field
 * comes from Load.
 */
namespace data
{
using System;
using java;
using java.lang;
using kairo;
using kairo.unity;
using kairo.unity.util;
using java.io;

/**
 * ランダムイベント.
 */
public class RandomEventData : BaseData
{
	//イベント初期
	public const int FLAG_INIT_FIND = 0x00000001;

	//不運なイベント
	public const int FLAG_BAD = 0x00000002;

	//影響を及ぼす対象の選択
	public const int FLAG_TARGET_SELECT = 0x00000004;

	//ステータス変化の表示
	public const int FLAG_VALUE_SHOW = 0x00000008;
	//HPダメージ
	public const int FLAG_DAMAGE = 0x00000010;
	/// <summary>
	/// Each flag is a single bit, so several can be combined in the flag value that Load reads from
	/// the last column.
	/// </summary>
	public const int FLAG_PERCENT = 0x00000020;

	//未発見
	public const int STATE_UNFINDED = 0;
	//発見
	public const int STATE_FINDED = 1;
	//終了
	public const int STATE_FINISH = 2;

//----------
	//雷
	public const int ID_THUNDER = 0;
	//竜巻
	public const int ID_TORNADO = 1;
	//鳥
	public const int ID_BIRDSTRIKE = 2;
	//火山弾
	public const int ID_VOLCANIC_BOMB = 3;
	//砂嵐
	public const int ID_SANDSTORM = 4;
	//豪雨
	public const int ID_HEAVY_RAIN = 5;

	//索敵不能
	public const int ID_STEALTH = 10;
	//HP損傷
	public const int ID_HP = 11;
	//燃料漏れ
	public const int ID_FUEL = 12;

	public const int ID_OFFENSE_UP = 20;
	public const int ID_SPEED_UP = 21;
	public const int ID_HIT_UP = 22;
	public const int ID_EVADE_UP = 23;
	public const int ID_FUEL_LEAK = 24;
	public const int ID_ENG_TROUBLE = 25;

	//敵シップ発見
	public const int ID_ENCOUNT = 26;

	//燃焼
	public const int ID_BURN = 27;
	//武器稼働不能
	public const int ID_SHORT = 28;
	//暗闇
	public const int ID_BLIND = 29;

	public const int ID_NONE = 50;


	/// <summary>
	/// Shared by every instance; only the row constructor fills it, so it stays null if only the
	/// default constructor has run.
	/// </summary>
	public static main.AppData apdat_;

	//名前
	public string name_;
	//付属効果
	public int enchant_;
	//属性
	public int attribute_;
	//影響の大きさ・時間
	public int value_;

	public int statusBoxType_;
	public int statusBoxEffect_;
	public string[] comments_;

	public int state_;
	public bool new_;

	//-------------
	public RandomEventData()
	{
	}

	//-------------
	public RandomEventData(string src)
	{
		if(apdat_ == null)
		{
			apdat_ = main.AppData.GetInstance();
		}

		Load(src);
	}

	//-------------
	public void Load(string src)
	{
		int n = 0;
		// Columns are read in fixed order: id, name, enchant, attribute, value, status box type,
		// status box effect, two comment columns, then flags. A row with fewer than ten columns
		// runs past the end of buf.
		string[] buf = StringUtil.Split(src, "\t");
		this.id_ = JInteger.ParseInt(buf[n++]);
		this.name_ = buf[n++];
		this.enchant_ = JInteger.ParseInt(buf[n++]);
		this.attribute_ = JInteger.ParseInt(buf[n++]);
		this.value_ = JInteger.ParseInt(buf[n++]);
		this.statusBoxType_ = JInteger.ParseInt(buf[n++]);
		this.statusBoxEffect_ = JInteger.ParseInt(buf[n++]);
		this.comments_ = new string[2];
		this.comments_[0] = buf[n++];
		this.comments_[1] = buf[n++];
		this.flag_ = JInteger.ParseInt(buf[n++]);
	}

	//-------------
	public void ChangeState(int state)
	{
		// new_ is raised only on the unfound-to-found step and never cleared here. For example, a
		// change from 0 to 1 sets it, while 1 to 1 or 2 to 1 leaves it as it was.
		if(this.state_ == STATE_UNFINDED && state == STATE_FINDED)
		{
			this.new_ = true;
		}
		this.state_ = state;
	}

	//-------------
	public override void NewGame()
	{
		// Setting state_ directly first means the later ChangeState(STATE_FINDED) sees an unfound
		// state, so events with FLAG_INIT_FIND start found with new_ set.
		state_ = STATE_UNFINDED;
		this.new_ = false;
		ChangeState(STATE_UNFINDED);
		if(Check(FLAG_INIT_FIND)) ChangeState(STATE_FINDED);
	}

	//-------------
	public override void Deserialize(InputStream stream)
	{
		// Must mirror Serialize: one byte for the state, then a boolean.
		this.state_ = StreamUtil.ReadByte(stream);
		this.new_ = StreamUtil.ReadBoolean(stream);
	}

	//-------------
	public override void Serialize(OutputStream os)
	{
		// state_ is cast to a signed byte, so only values from -128 to 127 survive a save and
		// load.
		StreamUtil.WriteByte(os, (sbyte)this.state_);
		StreamUtil.WriteBoolean(os, this.new_);
	}
}
}
