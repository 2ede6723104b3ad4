/*
 * Holds an offer's id and the list of items it offers.
 */
using System.Collections.Generic;

public class MDCRMOffer
{
	public string Id;
	public List<OfferItem> OfferedItems = new List<OfferItem>();
}
