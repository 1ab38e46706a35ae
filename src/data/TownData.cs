/*
 * Holds one town's definition, read from a tab-separated row, and its save state: whether it has
 * been found, its growth, and three per-item counters. Load fills each items_ row, putting
 * defaults in place of -1 entries. NewGame then sizes the counter arrays to items_, so it must run
 * before Deserialize, Serialize or UpdateSaleItems use them. GetItemMax maps growth to a stock
 * count by linear interpolation between a begin and a last growth level, and GetItemTownGrowth
 * maps a count back to growth. UpdateSaleItems uses GetItemMax to top up each item's stock.
 */
namespace data
{
	using java.lang;
	using java.io;
	using system.billing;
	using kairo.unity;
	using kairo.unity.util;
	using main;
	using game;

	/// <summary>
	/// 街
	/// </summary>
	public class TownData : BaseData
	{
		/// <summary>
		/// Flag bit tested by NewGame through Check; a town with it set starts as found.
		/// </summary>
		public const int FLAG_INIT_FIND = 1; // 初期から見つかる

		public const int STATE_UNFINDED = 0; // 未発見
		public const int STATE_FINDED = 1; // 発見

		/// <summary>
		/// Column indices into each row of items_; Load's default filling and GetItemMax read rows
		/// through them.
		/// </summary>
		public const int ITEMP_ITEMID = 0;
		public const int ITEMP_INFINITY = 1; // フラグ
		public const int ITEMP_GROWTH_BEGIN = 2; // 供給開始街の発展度
		public const int ITEMP_NUM_BEGIN = 3; // 供給開始街の数
		public const int ITEMP_GROWTH_LAST = 4; // 供給終了街の発展度
		public const int ITEMP_NUM_LAST = 5; // 供給終了街の数
		public const int ITEMP_PRICE_RATIO = 6; // 価格の変動率 %
		public const int ITEMP_ARRIVAL_RATIO = 7; // 品物の入荷率 %

		public static AppData apdat_;

		/// <summary>
		/// 地域
		/// </summary>
		public int field_;

		/// <summary>
		/// ステージ
		/// </summary>
		public int stage_;

		/// <summary>
		/// 名前
		/// </summary>
		public string name_;

		/// <summary>
		/// マップチップ
		/// </summary>
		public int mapchip_;

		/// <summary>
		/// キャラチップ
		/// </summary>
		public int chara_;

		/// <summary>
		/// 増減する商品
		/// [商品ID, 入荷の仕方, 供給開始街の発展度（入荷配列1個目の添字）, 供給開始街に元から居る商品の数（入荷配列2個目の添字）, 供給終了街の発展度（入荷配列3個目の添字）, 供給終了街に元から居る商品の数（入荷配列4個目の添字）, 価格の変動率 %, 品物の入荷率 %, ...]
		/// </summary>
		public int[][] items_;

		/// <summary>
		/// 街の発展度 補正
		/// </summary>
		public int growthRevise_;

		/// <summary>
		/// 街が見つかったときに実行するスクリプト
		/// </summary>
		public int[][] findsScript_;

		public int state_ = STATE_UNFINDED;

		// ここから下はセーブ対象
		public int[] salesNum_;
		public int[] salesTotal_;
		public int[] buyItemNum_;

		/// <summary>
		/// 入荷報告のメッセージを表示したかのフラグ
		/// </summary>
		public bool arrivalNoticeMsg_;

		/// <summary>
		/// 街の発展度
		/// </summary>
		public int growth_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TownData ()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TownData (string src)
		{
			// apdat_ is static and shared by every town, so it is fetched once, on the first
			// string construction; GetField, GetStage and UpdateSaleItems depend on it.
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}

			Load (src);
		}

		/// <summary>
		/// 文字列からロード
		/// </summary>
		public void Load (string src)
		{
			int i = 0;
			// Fields are read in a fixed order, so the row needs at least nine tab-separated
			// tokens in exactly this order.
			string[] toks = StringUtil.Split (src, "\t");
			id_ = JInteger.ParseInt (toks [i++]);
			field_ = JInteger.ParseInt (toks [i++]);
			name_ = toks [i++];
			mapchip_ = JInteger.ParseInt (toks [i++]);
			chara_ = JInteger.ParseInt (toks [i++]);
			items_ = Util.GetInt2Array (toks [i++]);
			growthRevise_ = JInteger.ParseInt (toks [i++]);
			findsScript_ = Util.GetInt2Array (toks [i++]);
			flag_ = JInteger.ParseInt (toks [i++]);

			// NULLが入っていたら初期化する
			for (int j = 0; j < items_.Length; j++) {
				int[] item = items_ [j];
				if (item [ITEMP_GROWTH_BEGIN] == -1) {
					item [ITEMP_GROWTH_BEGIN] = 0;
				}
				if (item [ITEMP_GROWTH_LAST] == -1) {
					item [ITEMP_GROWTH_LAST] = item [ITEMP_GROWTH_BEGIN];
				}
				if (item [ITEMP_NUM_BEGIN] == -1) {
					item [ITEMP_NUM_BEGIN] = 1;
				}
				if (item [ITEMP_NUM_LAST] == -1) {
					item [ITEMP_NUM_LAST] = item [ITEMP_NUM_BEGIN];
				}
				if (item [ITEMP_PRICE_RATIO] == -1) {
					item [ITEMP_PRICE_RATIO] = 100;
				}
				if (item [ITEMP_ARRIVAL_RATIO] == -1) {
					item [ITEMP_ARRIVAL_RATIO] = 100;
				}
			}
		}

		/// <summary>
		/// 状態変更
		/// </summary>
		public void ChangeState (int state)
		{
			state_ = state;
		}

		/// <summary>
		/// ニューゲーム
		/// </summary>
		public override void NewGame ()
		{
			// Index i in each counter array matches row i of items_, and Serialize writes
			// items_.Length entries from these arrays.
			buyItemNum_ = new int[items_.Length];
			salesNum_ = new int[items_.Length];
			salesTotal_ = new int[items_.Length];
			arrivalNoticeMsg_ = false;
			stage_ = -1;
			growth_ = 0;
			state_ = STATE_UNFINDED;
			// ChangeState only assigns, so this repeats the previous line; only the FLAG_INIT_FIND
			// check can change the result.
			ChangeState (STATE_UNFINDED);
			if (Check (FLAG_INIT_FIND)) {
				ChangeState (STATE_FINDED);
			}
		}

		/// <summary>
		/// デシリアライズ
		/// </summary>
		public override void Deserialize (InputStream stream)
		{
			state_ = StreamUtil.ReadByte (stream);
			arrivalNoticeMsg_ = StreamUtil.ReadBoolean (stream);
			growth_ = StreamUtil.ReadInt (stream);
			// The saved count can differ from the current items_ length. Extra saved entries are
			// still read, which keeps the stream position aligned, but they are dropped. Missing
			// entries leave the NewGame values in place.
			int nowNum = StreamUtil.ReadByte (stream);
			for (int i = 0; i < nowNum; i++) {
				int buyItemNum = StreamUtil.ReadByte (stream);
				if (i < buyItemNum_.Length) {
					buyItemNum_ [i] = buyItemNum;
				}
				int salesNum = StreamUtil.ReadByte (stream);
				if (i < salesNum_.Length) {
					salesNum_ [i] = salesNum;
				}
				int salesTotal = StreamUtil.ReadByte (stream);
				if (i < salesTotal_.Length) {
					salesTotal_ [i] = salesTotal;
				}
			}
		}

		/// <summary>
		/// シリアライズ
		/// </summary>
		public override void Serialize (OutputStream os)
		{
			// The sbyte casts keep only the low byte, so state, item count and every per-item
			// counter take one byte each; growth_ alone is written as a full int.
			StreamUtil.WriteByte (os, (sbyte)state_);
			StreamUtil.WriteBoolean (os, arrivalNoticeMsg_);
			StreamUtil.WriteInt (os, growth_);
			StreamUtil.WriteByte (os, (sbyte)items_.Length);
			for (int i = 0; i < items_.Length; i++) {
				StreamUtil.WriteByte (os, (sbyte)buyItemNum_ [i]);
				StreamUtil.WriteByte (os, (sbyte)salesNum_ [i]);
				StreamUtil.WriteByte (os, (sbyte)salesTotal_ [i]);
			}
		}

		/// <summary>
		/// 成長度合いを返す
		/// </summary>
		public int GetGrowth ()
		{
			return growth_;
		}

		/// <summary>
		/// アイテムが商品として置かれている数を取得（通常時）
		/// </summary>
		public int GetItemMax (int index)
		{
			return GetItemMax (index, GetGrowth ());
		}

		/// <summary>
		/// アイテムが商品として置かれている数を取得
		/// </summary>
		public int GetItemMax (int index, int growth)
		{
			int[] item = items_ [index];
			int dgrowth = item [ITEMP_GROWTH_LAST] - item [ITEMP_GROWTH_BEGIN];
			int dnum = item [ITEMP_NUM_LAST] - item [ITEMP_NUM_BEGIN];
			// growth is stored in hundredths of a level, so growth / 100 is the level. Below
			// GROWTH_BEGIN the count is 0. From that level on, the count starts at NUM_BEGIN and
			// rises by dnum * ngrowth / dgrowth, with NUM_LAST as the ClampMax bound. Example:
			// levels 2 to 6 and counts 1 to 5 at growth 450 give ngrowth = 2 and 1 + 4 * 2 / 4 =
			// 3. If dgrowth is 0, the count stays NUM_BEGIN.
			int ngrowth = growth / 100 - item [ITEMP_GROWTH_BEGIN];
			int num = 0;
			if (ngrowth >= 0) {
				num = item [ITEMP_NUM_BEGIN];
				if (dgrowth > 0) {
					num = AppData.ClampMax (num + dnum * ngrowth / dgrowth, item [ITEMP_NUM_LAST]);
				}
			}
			return num;
		}

		/// <summary>
		/// 個数から、街の発展度に変換
		/// </summary>
		public int GetItemTownGrowth (int index, int num)
		{
			int[] item = items_ [index];
			if (num <= 0) {
				// 初期配置数 3 だったら、
				// 商品の数1,2,3 の変化が商品の数3になる時
				// 街の成長が変動してしまう
				return item [ITEMP_NUM_BEGIN] - 1;
			}
			int dgrowth = item [ITEMP_GROWTH_LAST] - item [ITEMP_GROWTH_BEGIN];
			int dnum = item [ITEMP_NUM_LAST] - item [ITEMP_NUM_BEGIN];
			if (num <= item [ITEMP_NUM_BEGIN]) {
				// 街の発展度が、商品の入荷発展度よりも低い
				return item [ITEMP_GROWTH_BEGIN] * 100;
			}
			// This inverts GetItemMax. The ceiling division gives the lowest level whose count
			// reaches num, then the level is clamped to 0 through GROWTH_LAST and scaled by 100.
			// With the same item and num = 3: (2 * 4 + 3) / 4 = 2, plus 2 gives 400, and
			// GetItemMax at 400 returns 3.
			int nnum = num - item [ITEMP_NUM_BEGIN];
			return AppData.Clamp (((nnum * dgrowth + dnum - 1) / dnum) + item [ITEMP_GROWTH_BEGIN], 0, item [ITEMP_GROWTH_LAST]) * 100; // 発展度に変換
		}

		/// <summary>
		/// 地域
		/// </summary>
		public AreaData GetField ()
		{
			// -1 marks a town with no area, which gives null.
			if (field_ == -1) {
				return null;
			}
			return apdat_.areaData_ [field_];
		}

		/// <summary>
		/// Stageを取得
		/// </summary>
		public StageData GetStage ()
		{
			// NewGame sets stage_ to -1, so this returns null until stage_ is assigned.
			if (stage_ == -1) {
				return null;
			}
			return apdat_.stageData_ [stage_];
		}

		/// <summary>
		/// 商品の個数を、供給数から計算する
		/// </summary>
		public void UpdateSaleItems ()
		{
			for (int i = 0; i < salesNum_.Length; i++) {
				int max = GetItemMax (i);
				if (max <= 0) {
					continue;
				}
				// An infinite item is refilled to max on every call. Its running total grows by
				// the refill, capped at 99, and the unpacked item is marked for random quests.
				if (items_ [i] [ITEMP_INFINITY] == 1) { // 無限
					int addNum = max - salesNum_ [i];
					salesNum_ [i] = max;
					salesTotal_ [i] = AppData.ClampMax (salesTotal_ [i] + addNum, 99);

					DataPack pack = apdat_.UnpackElements (items_ [i] [ITEMP_ITEMID]);
					// ランダムクエストのフラグを立てる
					if (pack.type_ == DataPack.TYPE_ITEM || pack.type_ == DataPack.TYPE_ITEM_DATA) {
						pack.GetItemData (true).isCollectRandomQuest_ = true;
					}
				} else { // 個数制限
					// A limited item adds only the gap between max and the total ever supplied, so
					// growth can add stock but supply never goes past max. For example, max 3,
					// total 2 and stock 0 become stock 1 and total 3.
					int addNum = max - salesTotal_ [i];
					salesNum_ [i] += addNum;
					salesTotal_ [i] += addNum;
                }
            }
        }

        /// <summary>
        /// Passes growth_ to Graph.Easing with endpoints 0 and 2, span 10000 and LINEAR mode.
        /// </summary>
        public int GetRenderFrame() {
            return kairo.unity.graph.Graph.Easing(
                 0,
                 2,
                10000,
                growth_,
                 kairo.unity.graph.Graph.LINEAR
                );
        }
	}
}
