public enum OfferItemType
{
	IN_GAME_ITEM,
	MONSTER,
	COIN,
	STONE,
	GEM,
}

public class OfferItem
{
	public OfferItemType Type;
	public int Amount;
	public string ItemId;	// prefab name, for items and monsters
}
