// Stand-in for the platform billing (in-app purchase) layer. It answers unpaid: nothing in the
// program ever buys, every item reads NOT_BOUGHT, and only a test's own call (MarkBoughtForTest)
// may mark one bought.
using System.Collections.Generic;

namespace system.billing.ui {

	/// <summary>One purchasable item and its purchase state.</summary>
	public class BillingItem {
		private const int NOT_BOUGHT = 0;
		public const int BOUGHT_CATALOG = 2;

		public int id_;
		public int state_;

		public BillingItem(int id) {
			id_ = id;
			state_ = NOT_BOUGHT;
		}
	}
}

namespace system.billing {
	using system.billing.ui;

	/// <summary>The billing service (singleton).</summary>
	public class MyBilling {
		private static readonly MyBilling instance_ = new MyBilling();
		private readonly Dictionary<int, BillingItem> items_ = new Dictionary<int, BillingItem>();
		private readonly object lock_ = new object();

		private MyBilling() {
		}

		public static MyBilling GetInstance() {
			return instance_;
		}

		/// <summary>The item with this id, created unbought on first request; the same object after.</summary>
		public BillingItem GetItem(int id) {
			lock (lock_) {
				BillingItem item;
				if (!items_.TryGetValue(id, out item)) {
					item = new BillingItem(id);
					items_[id] = item;
				}
				return item;
			}
		}

		/// <summary>For tests only: marks the item bought (BOUGHT_CATALOG).</summary>
		public void MarkBoughtForTest(int id) {
			GetItem(id).state_ = BillingItem.BOUGHT_CATALOG;
		}
	}
}
