using UnityEngine;

/// <summary> The modal that offers a timed bundle. </summary>
public class Modal_TimedBundle : MonoBehaviour
{
    /// <summary> The bundle that the modal shows. </summary>
    public PremiumCurrencyPackDefinition Bundle;

    void Awake()
    {
        Bundle = PremiumCurrencyPackDefinition.DefinitionMap["baby_dragon_pack_2"];
    }

    //================================================
    /// <summary> Gives the bundle's items: into camp at home, else kept for the return home. </summary>
    public void AwardBundleContents()
    {
        foreach( PremiumCurrencyPackDefinition.BundleItem item in Bundle.BundleItems )
        {
            for( int i = 0; i < item.Amount; i++ )
            {
                if( Game.InAHomeArea )
                {
                    DrawnObject.CreateInFreeCell( PrefabDB.GetPrefab( item.BundleItemID ), PrefabDB.GetPrefab( "ParticleRoot_ShopBuyImpact" ), true, true, true, GuiManager.GetScreenCenterInWorldSpace(), 0.5f, false );
                }
                else
                {
                    SaveLoad.AddItemToSavedBringHomeRewards( item.BundleItemID );
                }
            }
        }
    }
}
