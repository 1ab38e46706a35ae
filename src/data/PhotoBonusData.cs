/*
 * Holds one photo bonus record read from a tab-separated line, plus its saved progress: unfound,
 * found or complete. Load fills the fields, NewGame resets the progress, and the stream methods
 * save and restore only that progress.
 */
using System;

using java.io;

using java.lang;

using kairo.unity.util;

namespace data
{
	public class PhotoBonusData :  BaseData
	{
		/// <summary>
		/// 初回発見:FLAG
		/// </summary>
		public const int FLAG_INIT_FIND = 1;
		
		/// <summary>
		/// 状態:未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;

		/// <summary>
		/// 状態:発見
		/// </summary>
		public const int STATE_FINDED = 1;

		/// <summary>
		/// 状態:獲得完了
		/// </summary>
		public const int STATE_COMPLETE = 2;

		public static main.AppData apdat_;

		public int pointRatio_;
		
		public int item_;

		public int itemNum_;

		public int[][] script_;

		public int state_;

		public int points_;
		
		public PhotoBonusData()
		{
		}

		public PhotoBonusData(string src)
		{
		    if (apdat_ == null)
		    {
                apdat_ = main.AppData.GetInstance();
		    }
			Load(src);
		}
		
		public void Load(string src)
		{
			int p = 0;
			
			string[] elems = StringUtil.Split(src, "\t");
			
			// Six columns are read in fixed order: id, point ratio, item, item count, script,
			// flag. A line with fewer columns throws on the missing index.
			id_ = JInteger.ParseInt(elems[p++]);
			pointRatio_ = JInteger.ParseInt(elems[p++]);
			item_ = JInteger.ParseInt(elems[p++]);
			itemNum_ = JInteger.ParseInt(elems[p++]);
			script_ = EventData.ReadScript(elems[p++]);
			
			flag_ = JInteger.ParseInt(elems[p++]);
		}

		/// <summary>
		/// 状態の変化を行う
		/// </summary>
		public void ChangeState(int state)
		{
			state_ = state;
		}


		public override void NewGame()
		{
			state_ = STATE_UNFINDED;
			ChangeState(STATE_UNFINDED);
			// A new game starts unfound, and moves to found only when Check passes for
			// FLAG_INIT_FIND.
			if (Check(FLAG_INIT_FIND)) {
				ChangeState(STATE_FINDED);
			}
		}

		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadByte(stream);
		}

		public override void Serialize(OutputStream os)
		{
			// Only state_ is saved, as one byte. Every other field comes from Load.
			StreamUtil.WriteByte(os, (sbyte)state_);
		}
	}
}
