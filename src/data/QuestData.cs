using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of quests.txt: id, name, stage (stages.txt row), boss rows (as MapEventData's
	/// enemies), prize text, explain, flag, and the goal script (optional).
	/// </summary>
	public class QuestData:BaseData{
		public string name_;
		public int stage_;
		public int[][] boss_;
		public string prizeText_;
		public string explain_;
		// What the field reads: the client (-1 none) and the adventure and goal scripts; only the
		// goal script has a column.
		public int chara_ = -1;
		public int[][] advEventScript_ = new int[0][];
		public int[][] goalScript_ = new int[0][];

		public QuestData(string src){
			Load(src);
		}
		public void Load(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(s[p++]);
			name_ = s[p++];
			stage_ = JInteger.ParseInt(s[p++]);
			boss_ = main.Util.GetInt2Array(s[p++]);
			prizeText_ = s[p++];
			explain_ = s[p++];
			flag_ = JInteger.ParseInt(s[p++]);
			if(s.Length > p){
				goalScript_ = EventData.ReadScript(s[p++]);
			}
		}
	}
}
