public static class MergeDragonsAppConfig
{
	public static int PREMIUM_SHOP_2_STATE = 1;	// 1: gem packs come with bonus items
}
