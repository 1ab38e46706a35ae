using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of creatures.txt (the id is the row index): name, explain, action texts ('|'
	/// list, empty for none), flag.
	/// </summary>
	public class CreatureData:BaseData{
		/// <summary>
		/// A creature that appears at random only after it has been beaten once.
		/// </summary>
		public const int CHECK_GREAT_MOON = 1;

		public string name_;
		public int testOrder_;
		public int sort_;
		public string explain_;
		public string[] actionText_;
		public bool lockRandomAppear_;

		public CreatureData(int index, string src){
			id_ = index;
			Load(src);
		}
		public void Load(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			name_ = s[p++];
			explain_ = s[p++];
			string texts = s[p++];
			actionText_ = texts.Length == 0 ? null : StringUtil.Split(texts, "|");
			flag_ = JInteger.ParseInt(s[p++]);
		}
	}
}
