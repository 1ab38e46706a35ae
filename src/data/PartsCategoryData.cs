/*
 * Turns one tab-separated text record describing a category of parts into public fields, then
 * derives an icon background and a type value from the FLAG_ARMS flag. The string constructor
 * caches the shared AppData instance in a static field on first use, then calls Load.
 */
using UnityEngine;
using kairo.util;
using kairo.resource;
using java.lang;

namespace data
{
public class PartsCategoryData : BaseData
{

	/// <summary>
	/// Flag values passed to Check; only FLAG_ARMS is used in this class.
	/// </summary>
	public const int FLAG_ARMS = 1;
	public const int FLAG_LEVEL = 2;

	public const int ID_ENGINE = 0;
	public const int ID_FCS = 1;
	public const int ID_FLIGHT_CS = 2;
	public const int ID_ARMOR = 3;
	public const int ID_WING = 4;
	public const int ID_NOZZLE = 5;
	public const int ID_PROPELLER = 6;
	public const int ID_COCKPIT = 7;
	public const int ID_RADER = 8;
	public const int ID_DECOY = 9;
	public const int ID_TANK = 10;
	public const int ID_OPTION = 11;
	/// <summary>
	/// Weapon category ids start at 20, leaving a gap after 11.
	/// </summary>
	public const int ID_GUN = 20;
	public const int ID_CANNON = 21;
	public const int ID_MISSILE = 22;
	public const int ID_BOMB = 23;
	public const int ID_ROCKET = 24;

	public static main.AppData apdat_;

	public string name_;
	public string longName_;
	public int icon_;
	public int materialSlot_;
	public int equipMax_;
	public int magazine_;
	public int[] specks_;
	public int reinforceGroup_;

	public PartsCategoryData()
	{
	}

	public PartsCategoryData(string src)
	{
		// apdat_ is static, so the instance is fetched once and shared by every object.
		if (apdat_ == null) {
			apdat_ = main.AppData.GetInstance();
		}
		Load(src);
	}
	
	public void Load(string src)
	{
		// Columns are read in fixed order, so src needs at least ten tab-separated pieces or the
		// index runs past the array end.
		int index = 0;
		string[] pieces = kairo.unity.util.StringUtil.Split(src, "\t");
		id_ = JInteger.ParseInt(pieces[index++]);
		name_ = pieces[index++];
		longName_ = pieces[index++];
		icon_ = JInteger.ParseInt(pieces[index++]);
		materialSlot_ = JInteger.ParseInt(pieces[index++]);
		equipMax_ = JInteger.ParseInt(pieces[index++]);
		magazine_ = JInteger.ParseInt(pieces[index++]);
		specks_ = main.Util.GetIntArray(pieces[index++]);
		reinforceGroup_ = JInteger.ParseInt(pieces[index++]);
		flag_ = JInteger.ParseInt(pieces[index++]);
	}


	public int GetIconBg()
	{
		if (Check(FLAG_ARMS)) return 1;
		return 2;
	}

	/// <summary>
	/// Like GetIconBg, but returns 0 rather than 2 when FLAG_ARMS fails Check.
	/// </summary>
	public int GetTypeA()
	{
		if (Check(FLAG_ARMS)) return 1;
		return 0;
	}

}

}
