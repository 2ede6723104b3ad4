using System.Collections.Generic;

/// <summary>
/// Offers sent to the player, in the order they are shown, and the one being paid for.
/// </summary>
public class CRMOfferService
{
	public List<MDCRMOffer> m_offerQueue = new List<MDCRMOffer>();
	public List<string> m_expiredOfferIds = new List<string>();
	MDCRMOffer m_pendingPurchaseOffer;

	public MDCRMOffer GetPendingPurchaseOffer() { return m_pendingPurchaseOffer; }

	public void SetPendingPurchaseOffer(MDCRMOffer offer) { m_pendingPurchaseOffer = offer; }

	public void ExpireOffer(string id)
	{
		m_expiredOfferIds.Add(id);
	}

	public void DequeueOffer()
	{
		if (m_offerQueue.Count > 0)
			m_offerQueue.RemoveAt(0);
	}
}
