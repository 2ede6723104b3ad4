using UnityEngine;

/// <summary> The shop of everything in a level. </summary>
public class Component_NGUI_UberShop : MonoBehaviour
{
    public void CloseShopClicked()
    {
        gameObject.SetActive( false );
    }
}
