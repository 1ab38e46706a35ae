/*
 * Holds one base resident's conversation loaded from a tab-separated row, with its discovery state
 * and a counter kept per game. NewGame marks the talk unfound, except the one with id 0, which is
 * found at once. CheckTerm asks the shared AppData to evaluate the parsed term script and marks
 * the talk found when it passes. CheckNotFind reports whether the talk is still unfound. Only
 * state_ and count_ are saved, in the same order they are read.
 */
namespace data
{
using System;
using java.lang;
using java.io;
using kairo;
using kairo.unity.util;

/**
 * 基地住民の会話.
 * ■発見.
 * 
 */
public class ResidentTalkData : BaseData
{
	//未発見
	public const int STATE_UNFINDED = 0;
	//発見
	public const int STATE_FINDED = 1;

	public const int TYPE_NORMAL = 0;
	public const int TYPE_GIFT = 1;


	public static main.AppData apdat_;

	public int type_;
	public int important_;
	public int timing_;
	public int[][] termsScript_;

	public string[] text_;
	public int state_;
	public int count_;
	public long lastTalkTime_;
	
	//-------------
	public ResidentTalkData()
	{
	}

	//-------------
	public ResidentTalkData(string src)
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
		string[] buf = StringUtil.Split(src, "\t");
		this.id_ = JInteger.ParseInt(buf[n++]);
		this.type_ = JInteger.ParseInt(buf[n++]);
		this.important_ = JInteger.ParseInt(buf[n++]);
		this.timing_ = JInteger.ParseInt(buf[n++]);
		// The condition column is parsed by EventData.ReadScript into the array that CheckTerm
		// later hands to AppData.
		this.termsScript_ = EventData.ReadScript(buf[n++]);
		// All text lines share one column, separated by '|'.
		this.text_ = StringUtil.Split(buf[n++], "|");
		this.flag_ = JInteger.ParseInt(buf[n++]);
	}

	//-------------
	public void ChangeState(int state)
	{
		this.state_ = state;
	}

	//-------------
	public override void NewGame()
	{
		state_ = STATE_UNFINDED;
		if(id_ == 0)
		{
			Find();
		}
	}

	//-------------
	public override void Deserialize(InputStream stream)
	{
		// Must mirror Serialize: a state byte, then count_ as an int.
		this.state_ = StreamUtil.ReadByte(stream);
		this.count_ = StreamUtil.ReadInt(stream);
	}

	//-------------
	public override void Serialize(OutputStream os)
	{
		StreamUtil.WriteByte(os, (sbyte)this.state_);
		StreamUtil.WriteInt(os, this.count_);
	}

	//-------------
	public override int GetTiming()
	{
		return timing_;
	}

	//-------------
	public override bool CheckTerm()
	{
		// A passing check marks the talk found as a side effect, so repeated calls keep it found.
		bool find = apdat_.CheckTermScript(termsScript_);
		if(find)
		{
			Find();
		}

		return find;
	}

	//-------------
	public override bool CheckNotFind()
	{
		return state_ == STATE_UNFINDED;
	}

	//-------------
	public void Find()
	{
		Find(true);
	}

	//-------------
	public void Find(bool popup)
	{
		ChangeState(STATE_FINDED);
	}
}
}
