// Stand-in for the receipt-verification server. It refuses every receipt unless a test's own
// call sets AcceptsReceipts; even then a purchase with no receipt is refused.
public static class ReceiptVerificationServer
{
	public static bool AcceptsReceipts;

	public static bool Verify(string receipt, out string reason)
	{
		bool accepted = AcceptsReceipts && !string.IsNullOrEmpty(receipt);
		reason = accepted ? "receipt accepted" : "receipt refused";
		return accepted;
	}
}
