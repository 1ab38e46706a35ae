/*
 * Holds one job definition parsed from a tab-separated row, plus its per-save discovery state.
 * Load fills the definition once, and NewGame, Serialize and Deserialize then handle only state_
 * and new_. Discovery goes through CheckTerm, which asks the shared AppData to evaluate
 * termsScript_. On success it calls Find, which marks the job found and runs findsScript_. The
 * AppData instance sits in a static field that the parameterised constructor fills on first use.
 */
using System;

using kairo.unity.util;

namespace data{
	public class JobData:BaseData{
		/// <summary>
		/// Shared by all instances and null until some JobData is built with the (no, src)
		/// constructor, so CheckTerm and Find depend on that having happened first.
		/// </summary>
		static public main.AppData apdat_;
		public const int FLAG_INIT_FIND = 1;

		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;

		public const int MERCENARYTYPE_ALL = -1;
		public const int MERCENARYTYPE_FIGHTER = 0;
		public const int MERCENARYTYPE_SUPPORTER = 1;
		public const int MERCENARYTYPE_SPECIAL = 2;

		public const int TERMJOBTYPE_OR = 0;
		public const int TERMJOBTYPE_AND = 1;
		/// <summary>
		/// Five fixed values, ascending from 0 to 60.
		/// </summary>
		readonly public static int[] JOBGRADE_LEVEL = new int[]{0, 1, 10, 30, 60};

		public string name_;
		public int icon_;
		public int grade_;
		public int termJobType_;
		public int[] termJobs_;
		public int[] body_;
		public int[] status_;
		public int[] levelupStatus_;
		public int[][] learnSkills_;
		public int cost_;
		public int[] skill_;
		public int nativeSkill_;
		public int nativeSkillLevel_;
		public int[] mercenaryType_;
		public int timing_;
		public int[][] termsScript_;
		public int[][] findsScript_;
		public string explain_;

		public int state_;
		public bool new_;

		public JobData(){}
		public JobData(int no, string src){
			if(apdat_ == null){
				apdat_ = main.AppData.GetInstance();
			}
			id_ = no;
			Load(src);
		}

		/// <summary>
		/// Reads strictly in column order, advancing p once per column. A row with fewer than 19
		/// tab-separated columns throws IndexOutOfRangeException, and extra columns are ignored.
		/// </summary>
		public void Load(string src){
			int p = 0;
			string[] s = StringUtil.Split(src, "\t");
			name_ = s[p++];
			icon_ = java.lang.JInteger.ParseInt(s[p++]);
			grade_ = java.lang.JInteger.ParseInt(s[p++]);
			termJobType_ = java.lang.JInteger.ParseInt(s[p++]);
			termJobs_ = main.Util.GetIntArray(s[p++]);
			body_ = main.Util.GetIntArray(s[p++]);
			status_ = main.Util.GetIntArray(s[p++]);
			levelupStatus_ = main.Util.GetIntArray(s[p++]);
			learnSkills_ = main.Util.GetInt2Array(s[p++]);
			cost_ = java.lang.JInteger.ParseInt(s[p++]);
			skill_ = main.Util.GetIntArray(s[p++]);
			nativeSkill_ = java.lang.JInteger.ParseInt(s[p++]);
			nativeSkillLevel_ = java.lang.JInteger.ParseInt(s[p++]);
			mercenaryType_ = main.Util.GetIntArray(s[p++]);
			timing_ = java.lang.JInteger.ParseInt(s[p++]);
			termsScript_ = EventData.ReadScript(s[p++]);
			findsScript_ = EventData.ReadScript(s[p++]);
			explain_ = s[p++];
			flag_ = java.lang.JInteger.ParseInt(s[p++]);
		}
		/// <summary>
		/// Sets new_ only on the unfound-to-found transition. Finding an already found job again
		/// does not raise it, and other changes never clear it.
		/// </summary>
		public void ChangeState(int state){
			if(state_ == STATE_UNFINDED && state == STATE_FINDED){
				new_ = true;
			}
			state_ = state;
		}
		public override void NewGame(){
			state_ = STATE_UNFINDED;
			new_ = false;
			// Because the state starts unfound, the later switch to found, taken when the
			// base-class Check passes for FLAG_INIT_FIND, also sets new_ to true.
			ChangeState(STATE_UNFINDED);
			if(Check(FLAG_INIT_FIND)){
				ChangeState(STATE_FINDED);
			}
		}
		public override void Deserialize(java.io.InputStream stream){
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
		}
		public override void Serialize(java.io.OutputStream os){
			// Writes the state as a single byte and then new_. Deserialize reads the same two
			// values in the same order.
			StreamUtil.WriteByte(os, (sbyte) state_);
			StreamUtil.WriteBoolean(os, new_);
		}
		public override int GetTiming(){
			return timing_;
		}
		public override bool CheckTerm(){
			bool isSuccess = apdat_.CheckTermScript(termsScript_);
			if(isSuccess){
				Find();
			}
			return isSuccess;
		}
		public override bool CheckNotFind(){
			return state_ == STATE_UNFINDED;
		}
		public void Find(){
			Find(true);
		}
		/// <summary>
		/// Marks the job found before running findsScript_, passing popup and name_ through to
		/// AppData.
		/// </summary>
		public void Find(bool popup){
			ChangeState(STATE_FINDED);
			apdat_.ExecuteScript(findsScript_, popup, name_, null);
			if(popup){
			}
		}
		/// <summary>
		/// Grades 0 and 1 get a fixed text, and every higher grade yields an empty string on both
		/// branches.
		/// </summary>
		public string GetJobChangeTermText(){
			if(grade_ <= 1){
				return "初期职业。";
			}
			if(termJobType_ == TERMJOBTYPE_OR){
				return "";
			}
			return "";
		}
		/// <summary>
		/// Returns the index of the first positive entry, or MERCENARYTYPE_ALL when none is
		/// positive. For example, {0, 1, 0} gives 1.
		/// </summary>
		public int GetMercenaryType(){
			for(int i = 0;i < mercenaryType_.Length;i ++){
				if(mercenaryType_[i] > 0){
					return i;
				}
			}
			return MERCENARYTYPE_ALL;
		}
	}
}
