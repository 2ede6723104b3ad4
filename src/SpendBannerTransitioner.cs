using UnityEngine;

/// <summary> A banner over a shop button that tells the player to spend. Hidden until shown. </summary>
public class SpendBannerTransitioner : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive( false );
    }

    public void Show()
    {
        gameObject.SetActive( true );
    }
}
