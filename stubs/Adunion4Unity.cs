// Stand-in for the Adunion4Unity payment SDK. It records each order and answers unpaid, so nothing
// is credited; only a test's own call to PayOrder pays one, as the SDK's payment screen would.
using System;
using System.Collections.Generic;

public class Adunion4Unity
{
	public static readonly Adunion4Unity Instance = new Adunion4Unity();

	public readonly List<KeyValuePair<int, string>> Orders = new List<KeyValuePair<int, string>>();

	public void Pay(int serverShopItemId, string unityId)
	{
		Orders.Add(new KeyValuePair<int, string>(serverShopItemId, unityId));
		UnityEngine.Debug.Log("Adunion4Unity: order for " + unityId + " (" + serverShopItemId + ") is unpaid");
	}

	public void PayOrder(KeyValuePair<int, string> order)
	{
		AdPayCallback.Instance.OnPaid(order.Value);
	}
}

public class AdPayCallback
{
	public static readonly AdPayCallback Instance = new AdPayCallback();

	Action<string> m_callback;

	public void SetCallback(Action<string> callback) { m_callback = callback; }

	// The SDK calls this with the pack id once an order is paid.
	public void OnPaid(string unityId)
	{
		if (m_callback != null) m_callback(unityId);
	}
}
