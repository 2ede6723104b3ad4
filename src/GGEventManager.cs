using UnityEngine;

/// <summary>
/// The running event, and its offer in the store.
/// </summary>
public class GGEventManager : MonoBehaviour
{
	public bool m_offerPurchased;

	public void OnPurchaseEventOffer()
	{
		m_offerPurchased = true;
		Debug.Log("Event offer purchased");
	}
}
