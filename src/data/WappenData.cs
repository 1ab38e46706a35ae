/*
 * Describes the two purchasable wappens. The id of each selects a billing item (20 or 21) and a
 * scripted event (552 or 553). Load reads the fields and formats both explanation strings with the
 * medal, compose and exp values. NewGame finds the airplane the wappen's event grants. HasGet
 * reports ownership from the billing item's state.
 */
using UnityEngine;
using system.billing.ui;
using java.lang;
using kairo.unity.util;
using java.io;
using kairo.unity;
using kairo.unity.graph;

namespace data
{
	using java.lang;
	using system.billing;
	using kairo.unity;
	using kairo.unity.util;
	using data;
	using main;
	using game;
	using kairo.unity.graph;
	using system.billing.ui;
	using kairo.common.cfg;

	/// <summary>
	/// ワッペンの種類
	/// </summary>
	public class WappenData : BaseData
	{
		/// <summary>
		/// Gold pairs with billing item 20 and event 552; platinum pairs with billing item 21 and
		/// event 553.
		/// </summary>
		public const int ID_GOLD_WAPPEN = 0;
		public const int ID_PLATINUM_WAPPEN = 1;

		public static AppData apdat_;

		// wappen
		public string name_;
		public string photoGraph_;
		public int image_;
		public int medal_;
		public int compose_;
		public int exp_;
		public int auraRatio_;
		public int airplane_;
		public string[] explains_;

		public AirplaneData plane_;
		// 機械の id 参照ではなくて
		// プレーンの width data とか見たい場合ね

		public int eventId_;

		/// <summary>
		/// default
		/// </summary>
		public WappenData ()
		{
		}

		/// <summary>
		/// string object, would be apply
		/// </summary>
		public WappenData (string src)
		{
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
			// The explanation always has exactly two strings, taken from consecutive fields. Each
			// is passed through KairoText.LT with medal_, compose_ and exp_ joined by tabs.
			explains_ = new string[2];
			string[] toks = StringUtil.Split (src, "\t");
			id_ = JInteger.ParseInt (toks [i++]);
			name_ = toks [i++];
			photoGraph_ = toks [i++];
			image_ = JInteger.ParseInt (toks [i++]);
			medal_ = JInteger.ParseInt (toks [i++]);
			compose_ = JInteger.ParseInt (toks [i++]);
			exp_ = JInteger.ParseInt (toks [i++]);
			auraRatio_ = JInteger.ParseInt (toks [i++]);
			airplane_ = JInteger.ParseInt (toks [i++]);
			explains_ [0] = toks [i++];
			explains_ [1] = toks [i++];
			flag_ = JInteger.ParseInt (toks [i++]);
			for (int j = 0; j < explains_.Length; j++) {
				explains_ [j] = system.KairoText.LT (explains_ [j], "" + medal_ + "\t" + compose_ + "\t" + exp_);
			}
		}

		public override void NewGame ()
		{
			// For any other id, eventId_ keeps its current value, 0 for a new object, and the scan
			// below uses that event.
			if (id_ == ID_GOLD_WAPPEN) {
				eventId_ = 552;
			}

			if (id_ == ID_PLATINUM_WAPPEN) {
				eventId_ = 553;
			}

			// Looks for script commands whose first value is 34 and unpacks the second value. A
			// later plane match overwrites an earlier one, so the last plane in the script wins.
			for (int i = 0; i < apdat_.eventData_ [eventId_].execsScript_.Length; i++) {
				if (apdat_.eventData_ [eventId_].execsScript_ [i] [0] == 34) {

					DataPack dPack = apdat_.UnpackElements (apdat_.eventData_ [eventId_].execsScript_ [i] [1]);

					if (dPack.type_ == DataPack.TYPE_PLANE ||
						dPack.type_ == DataPack.TYPE_PLANE_DATA) {
						plane_ = dPack.GetPlaneData (true);
					}
				}
			}
		}

		public bool HasGet ()
		{
			// GetItem returns an item only for ids 0 and 1. In debug builds, save slot 26 + id_
			// set to 1 also counts as owned.
			if (GetItem ().state_ == BillingItem.BOUGHT_CATALOG) {
				return true;
			} else if (Config.DEBUG &&
				apdat_.sysSave_.ints [26 + id_] == 1) {
				return true;
			}
			return false;
		}

		public BillingItem GetItem ()
		{
			MyBilling myBilling = MyBilling.GetInstance ();
			if (id_ == ID_GOLD_WAPPEN) {
				return myBilling.GetItem (20);
			}
			if (id_ == ID_PLATINUM_WAPPEN) {
				return myBilling.GetItem (21);
			}
			return null;
		}

		/// <summary>
		/// Reverse of GetItem: billing ids 20 and 21 map to the two wappens, and any other id gives
		/// null.
		/// </summary>
		public static WappenData GetWappen (BillingItem item)
		{
			AppData appData = AppData.GetInstance ();
			MyBilling myBilling = MyBilling.GetInstance ();
			if (item.id_ == 20) {
				return appData.wappenData_ [ID_GOLD_WAPPEN];
			}
			if (item.id_ == 21) {
				return appData.wappenData_ [ID_PLATINUM_WAPPEN];
			}
			return null;
		}
	}
}
