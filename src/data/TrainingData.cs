/*
 * Holds one training entry, loaded from a tab-separated row, and its discovery state. CheckTerm
 * runs the condition script; when it passes, Find marks the entry found and runs the exec script.
 * ChangeState sets new_ only when the entry moves from unfound to found. GetEffectSebFrame turns
 * an effect row's up value into an icon pair, which it writes into one shared static buffer. Only
 * state_ and new_ are saved.
 */
using UnityEngine;
using game;
using java.lang;
using data;
using system;

namespace data
{
	using java.lang;
	using java.io;
	using kairo.unity;
	using kairo.unity.util;
    using main;
    using system.billing;
    using kairo.common.cfg;

	/// <summary>
	/// 特訓データ
	/// </summary>
	public class TrainingData : BaseData
	{
		/// <summary>
		/// Maps effect index to status id. The mapping is the identity, so SearchEffectId returns
		/// status itself for 0 to 5 and -1 for any other value.
		/// </summary>
		public static readonly int[] EFFIDSTATUS = {
			0,			// タフさ
			1,			// 頭のよさ
			2,			// 速度
			3,			// 命中力
			4,			// 反応力
			5			// 運の良さ
		};

		/// <summary>
		/// Column indices within each effect_ row.
		/// </summary>
		public const int EFFP_UP = 0;
		public const int EFFP_MAX = 1;

		public const int	FLAG_INIT_FIND = 1;	// 初期から見つかる

		public const int STATE_UNFINDED = 0;	// 未発見
		public const int STATE_FINDED = 1;	// 発見

		public const int ANIMATION_RUN = 0;
		public const int ANIMATION_STUDIY = 1;
		public const int ANIMATION_ARBEIT = 2;

		public const int EFFID_TOUGH = 0;		// タフさ
		public const int EFFID_IQ = 1;		// 頭のよさ
		public const int EFFID_SPEED = 2;		// 速度
		public const int EFFID_AIM = 3;		// 命中力
		public const int EFFID_REACT = 4;		// 反応力
		public const int EFFID_LUCK = 5;		// 運の良さ
		public const int EFFID_END = 6;

		private static AppData apdat_;

		public string name_;

		public int[][] effect_;	// 効果

		public int animation_;		// animation

		public int cost_;

		public int energy_;		// therapi energy

		public string execText_;	// exec medic message

		public int timing_;

		public int[][] termsScript_; // 条件
		public int[][] execsScript_; // 実行
		public string explain_;// 説明

		public int state_ = STATE_UNFINDED;

		public bool new_;

		/// <summary>
		/// Unlike the other tables, the id is passed in rather than read from the row.
		/// </summary>
		public TrainingData (int id, string src)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}
			id_ = id;
			Load (src);
		}

		/// <summary>
		/// Every GetEffectSebFrame call overwrites this one array and returns it, so a caller that
		/// keeps the result sees it change on the next call.
		/// </summary>
		private static int[] getEffectSebFrame_tmp = new int[2];

		/// <summary>
		/// ニューゲーム
		/// </summary>
		public override void NewGame ()
		{
			new_ = false;
			// state_ is reset to unfound first, so a training found from the start passes through
			// the transition and begins with new_ set.
			ChangeState (STATE_UNFINDED);
			if (Check (FLAG_INIT_FIND)) {
				ChangeState (STATE_FINDED);
			}
		}

		/// <summary>
		/// 文字列からロード
		/// </summary>
		public void Load (string src)
		{
			int i = 0;
			string[] toks = StringUtil.Split (src, "\t");
			name_ = toks [i++];
			effect_ = Util.GetInt2Array (toks [i++]);
			animation_ = JInteger.ParseInt (toks [i++]);
			cost_ = JInteger.ParseInt (toks [i++]);
			energy_ = JInteger.ParseInt (toks [i++]);
			execText_ = toks [i++];
			timing_ = JInteger.ParseInt (toks [i++]);
			termsScript_ = EventData.ReadScript (toks [i++]);
			execsScript_ = EventData.ReadScript (toks [i++]);
			explain_ = toks [i++];
			flag_ = JInteger.ParseInt (toks [i++]);
			// An empty exec text falls back to the name.
			if (execText_.Length == 0) {
				execText_ = name_;
			}
		}

		/// <summary>
		/// 状態変更
		/// </summary>
		public void ChangeState (int state)
		{
			// new_ is raised only on the unfound-to-found transition; finding an entry that is
			// already found leaves new_ as it was.
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
			}
			state_ = state;
		}

		/// <summary>
		/// シリアライズ
		/// </summary>
		public override void Serialize (OutputStream os)
		{
			// Written as a short and a bool; Deserialize reads them back in the same order.
			StreamUtil.WriteShort (os, (short)state_);
			StreamUtil.WriteBoolean (os, new_);
		}

		/// <summary>
		/// デシリアライズ
		/// </summary>
		public override void Deserialize (InputStream stream)
		{
			state_ = StreamUtil.ReadShort (stream);
			new_ = StreamUtil.ReadBoolean (stream);
		}

		public override int GetTiming ()
		{
			return timing_;
		}

		public override bool CheckTerm ()
		{
			// A passing check calls Find, so execsScript_ runs each time the check passes, even
			// when the entry is already found.
			bool check = apdat_.CheckTermScript (termsScript_);
			if (check) {
				Find ();
			}
			return check;
		}

		public override bool CheckNotFind ()
		{
			return (state_ == STATE_UNFINDED);
		}

		/// <summary>
		/// 特訓を見つける
		/// </summary>
		public void Find ()
		{
			ChangeState (STATE_FINDED);
			apdat_.ExecuteScript (execsScript_, true, name_, null, 0);
		}

		/// <summary>
		/// ステータスから特訓の効果の種類を検索する
		/// </summary>
		public int[] GetEffectSebFrameStatus (int status)
		{
			int effId = SearchEffectId (status);
			if (effId == -1) {
				return null;
			}
			return GetEffectSebFrame (effId);
		}

		/// <summary>
		/// 特訓効果のIDからステータスを求める
		/// </summary>
		public int[] GetEffectSebFrame (int effId)
		{
			int[] tmp = getEffectSebFrame_tmp;
			int prm = effect_ [effId] [EFFP_UP];
			// Bands: 6 or more gives frame 2, 4 to 5 gives 1, 1 to 3 gives 0, -1 to -3 gives 5, -4
			// to -5 gives 6, and -6 or less gives 7. The second chain assigns only for negative
			// values, so positive values keep the first chain's frame. For example, -5 gives frame
			// 6, returned as {19, 6}.
			if (prm == 0) {
				return null;
			}
			int frame = 0;
			if (prm >= 6) {
				frame = 2; // 大アップ
			} else {
				if (prm >= 4) {
					frame = 1; // 中アップ
				} else {
					if (prm >= 1) {
						frame = 0; // 小アップ
					}
				}
			}
			if (prm <= -6) {
				frame = 7; // 大ダウン
			} else {
				if (prm <= -4) {
					frame = 6; // 中ダウン
				} else {
					if (prm <= -1) {
						frame = 5; // 小ダウン
					}
				}
			}
			tmp [0] = 19;
			tmp [1] = frame;
			return tmp;
		}

		/// <summary>
		/// 特訓のEFFIDから効果の種類を検索する
		/// </summary>
		public int SearchEffectId (int status)
		{
			for (int i = 0; i < EFFIDSTATUS.Length; i++) {
				if (EFFIDSTATUS [i] == status) {
					return i;
				}
			}
			return -1;
		}

		// 行動のSEB
		public  int GetSeb ()
		{
			return 3;
		}
	}
}
