using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of skills.txt: id, name, comment, icon, enchant resistances ("-1" for none),
	/// aura group (-1 none), the use, use potence, enchant, enchant potence and enchant lost
	/// texts ('|' lists), flag; then, for a skill the field uses, its turns as an enchant (0 not
	/// one), effect rows {kind, value...} (kinds 0..2 a status, 17 an enchant given {17, skill,
	/// level, turn percent}, others passed on), FP cost and target (-1 the user, else the party).
	/// </summary>
	public class SkillData:BaseData{
		public string name_;
		public string comment_;
		public int icon_;
		public int sort_;
		public int[][] enchantResist_;
		public int auraGroup_;
		public string[] textUse_;
		public string[] textUsePotence_;
		public string[] textEnchant_;
		public string[] textEnchantPotence_;
		public string[] textEnchantLost_;
		// What the field reads of a skill; a row without the field columns keeps these "none".
		public int turn_ = 3;
		public int[][] effects_ = new int[0][];
		public int[] fuels_ = new int[0];
		public int target_ = -1;
		public bool cardSelect_;
		public int statusBoxType_ = -1;
		public int statusBoxEffect_ = -1;
		public int enchantSeApply_ = -1, enchantStatusBoxApply_ = -1, enchantEffectApply_ = -1;
		public int enchantSeGive_ = -1, enchantStatusBoxGive_ = -1, enchantEffectGive_ = -1;
		public int movementPer_ = -1;

		public SkillData(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(s[p++]);
			name_ = s[p++];
			comment_ = s[p++];
			icon_ = JInteger.ParseInt(s[p++]);
			enchantResist_ = main.Util.GetInt2Array(s[p++]);
			auraGroup_ = JInteger.ParseInt(s[p++]);
			textUse_ = StringUtil.Split(s[p++], "|");
			textUsePotence_ = StringUtil.Split(s[p++], "|");
			textEnchant_ = StringUtil.Split(s[p++], "|");
			textEnchantPotence_ = StringUtil.Split(s[p++], "|");
			textEnchantLost_ = StringUtil.Split(s[p++], "|");
			flag_ = JInteger.ParseInt(s[p++]);
			if(s.Length < p + 4){
				return;
			}
			turn_ = JInteger.ParseInt(s[p++]);
			effects_ = main.Util.GetInt2Array(s[p++]);
			fuels_ = main.Util.GetIntArray(s[p++]);
			target_ = JInteger.ParseInt(s[p++]);
		}
		/// <summary>
		/// A skill that stays laid on (it lasts some turns).
		/// </summary>
		public bool IsEnchant(){
			return turn_ != 0;
		}
	}
}
