/*
 * Loads one reinforcement category from a tab-separated row holding its id, name, parent category
 * id and flag bits, in that column order.
 */
namespace data
{
using System;
using java.lang;
using kairo.unity.util;

/**
 * 強化のカテゴリ用のデータ.
 */
public class ReinforceGroupData : BaseData
{
	/// <summary>
	/// Static and shared by all categories; set once by the first row constructor that finds it
	/// null.
	/// </summary>
	public static main.AppData apdat_;

	//0:武装 1:装甲 2:機動 3:索敵
	public string name_;
	//親の強化カテゴリ
	public int parent_;

	//-------------
	public ReinforceGroupData()
	{
	}

	//-------------
	public ReinforceGroupData(string src)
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
		this.name_ = buf[n++];
		this.parent_ = JInteger.ParseInt(buf[n++]);
		this.flag_ = JInteger.ParseInt(buf[n++]);
	}
}
}
