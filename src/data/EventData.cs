using System;
using kairo.unity.util;
using java.lang;

namespace data{
	/// <summary>
	/// One row of events.txt: id, name, message (an index into AppData.eventMsgs_, -1 for
	/// none), terms script, execs script, flag.
	/// </summary>
	public class EventData:BaseData{
		public string name_;
		public int msg_ = -1;
		public int[][] termsScript_;
		public int[][] execsScript_;

		public EventData(){
			termsScript_ = new int[0][];
			execsScript_ = new int[0][];
		}
		public EventData(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			id_ = JInteger.ParseInt(s[p++]);
			name_ = s[p++];
			msg_ = JInteger.ParseInt(s[p++]);
			termsScript_ = ReadScript(s[p++]);
			execsScript_ = ReadScript(s[p++]);
			flag_ = JInteger.ParseInt(s[p++]);
		}
		/// <summary>
		/// A script cell in main.Util's 2-level syntax: one "opcode,arg,..." row a step.
		/// </summary>
		public static int[][] ReadScript(string src){
			return main.Util.GetInt2Array(src);
		}
		/// <summary>
		/// The proper-name table of strtbl.txt; nothing here reads it.
		/// </summary>
		public static void LoadStringTable(string text){
		}
	}
}
