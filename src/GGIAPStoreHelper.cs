using System;

using UnityEngine.Purchasing;

public static class GGIAPStoreHelper
{
	// Asks the verification server about the purchase's receipt and calls back with its answer.
	public static bool VerifyPurchase(PurchaseEventArgs args, Action<string, PurchaseEventArgs> onSuccess, Action<string, PurchaseEventArgs> onFail)
	{
		string reason;
		bool verified = ReceiptVerificationServer.Verify(args.purchasedProduct.receipt, out reason);
		if (verified)
			onSuccess(reason, args);
		else
			onFail(reason, args);
		return verified;
	}
}
