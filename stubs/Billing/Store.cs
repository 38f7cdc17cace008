// Stand-in for the app store's billing service: a purchase answers unpaid unless a test's own call approved it.
namespace Billing {
	public static class Store {
		internal static bool approveNext;

		public static void ApproveNextPurchase() {
			approveNext = true;
		}

		public static void Purchase(string productId, System.Action onPaid, System.Action onUnpaid) {
			bool paid = approveNext;
			approveNext = false;
			if (paid) {
				onPaid();
			} else {
				onUnpaid();
			}
		}
	}
}
