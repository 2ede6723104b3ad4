/*
 * Builds the level scene's UI pieces as new GameObjects when it wakes: spend banners, the uber
 * shop, the chalice icon, the timed bundle and bought-gems modals, and three land offers. The
 * fields are public so that other code reaches these pieces through the handler; they stay null
 * until Awake runs unless set beforehand. Each CompletePremiumLandPurchase variant hides one
 * offer.
 */
using UnityEngine;

/// <summary> The UI of the level scene, the camp included. </summary>
public class InLevel_UIEventHandler : MonoBehaviour
{
    public SpendBannerTransitioner Obj_EggButtonSpendBannerTransitioner;
    public SpendBannerTransitioner Obj_BuildButtonSpendBannerTransitioner;
    public Component_NGUI_UberShop UberShop;
    public GameObject Obj_ChaliceIcon;
    public Modal_TimedBundle ModalTimedBundle;
    public Modal_BoughtGems BoughtGemsModal;
    public GameObject Obj_PremiumLandOffer;
    public GameObject Obj_PremiumLandOffer2;
    public GameObject Obj_PremiumLandOffer3;

    void Awake()
    {
        Obj_EggButtonSpendBannerTransitioner = new GameObject( "EggButtonSpendBanner" ).AddComponent<SpendBannerTransitioner>();
        Obj_BuildButtonSpendBannerTransitioner = new GameObject( "BuildButtonSpendBanner" ).AddComponent<SpendBannerTransitioner>();
        UberShop = new GameObject( "UberShop" ).AddComponent<Component_NGUI_UberShop>();
        Obj_ChaliceIcon = new GameObject( "ChaliceIcon" );
        // The icon carries a UIWidget, which is the type that Globals.CreateParticlesOverUI takes.
        Obj_ChaliceIcon.AddComponent<UIWidget>();
        ModalTimedBundle = new GameObject( "ModalTimedBundle" ).AddComponent<Modal_TimedBundle>();
        BoughtGemsModal = new GameObject( "BoughtGemsModal" ).AddComponent<Modal_BoughtGems>();
        Obj_PremiumLandOffer = new GameObject( "PremiumLandOffer" );
        Obj_PremiumLandOffer2 = new GameObject( "PremiumLandOffer2" );
        Obj_PremiumLandOffer3 = new GameObject( "PremiumLandOffer3" );
    }

    //================================================
    // A bought land's offer comes down.
    public void CompletePremiumLandPurchase()
    {
        // SetActive(false) hides the offer without destroying it, so the same object stays
        // referenced here.
        Obj_PremiumLandOffer.SetActive( false );
    }
    public void CompletePremiumLandPurchase2()
    {
        Obj_PremiumLandOffer2.SetActive( false );
    }
    public void CompletePremiumLandPurchase3()
    {
        Obj_PremiumLandOffer3.SetActive( false );
    }
}
