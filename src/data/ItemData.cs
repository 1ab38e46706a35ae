using System;
using kairo.unity.util;
using java.lang;
using game;

namespace data{
	/// <summary>
	/// One row of items.txt: id, name, short name, unit, category, icon, combinations
	/// ("special effect,level" rows), execs script, explain, enchant explain, flag.
	/// </summary>
	public class ItemData:BaseData{
		public const int FLAG_USE_CAFE = 1;
		public const int FLAG_QUALITY = 2;

		public string name_;
		public string omit_;
		public string unit_;
		public int category_;
		public int icon_;
		public int sort_;
		public int[][] combination_;
		public int[] combinationBits_;
		public int[][] execsScript_;
		public string explain_;
		public string enchantExplain_;
		public DataPack medalRelationData_;
		public bool isCollectRandomQuest_;

		public ItemData(){}
		public ItemData(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(s[p++]);
			name_ = s[p++];
			omit_ = s[p++];
			unit_ = s[p++];
			category_ = JInteger.ParseInt(s[p++]);
			icon_ = JInteger.ParseInt(s[p++]);
			combination_ = main.Util.GetInt2Array(s[p++]);
			execsScript_ = EventData.ReadScript(s[p++]);
			explain_ = s[p++];
			enchantExplain_ = s[p++];
			flag_ = JInteger.ParseInt(s[p++]);
		}
		public bool IsUseCafe(){
			return Check(FLAG_USE_CAFE);
		}
		/// <summary>
		/// A quality item has three instances, one per quality.
		/// </summary>
		public bool IsQuality(){
			return Check(FLAG_QUALITY);
		}
		/// <summary>
		/// Marks on the item that it takes special effect effectId at the given level: bit level of
		/// word effectId.
		/// </summary>
		public static void SetCombination(int itemId, int effectId, int level){
			main.AppData.GetInstance().itemData_[itemId].combinationBits_[effectId] |= 1 << level;
		}
	}
}
