// Stand-ins for the outside services the game calls, called members only:
// - TapjoyManager (offer wall and ads): answers every request at once and earns nothing (balance 0).
// - BillingFacade / BillingFacadeObject (store billing): answers unpaid; the lists stay empty and the
//   status IDLE unless a test's own call changes them.
// - SendStatistics (analytics): logs the event.
// - HookedViews (rate-this-app prompt): nothing to show here.
using System.Collections.Generic;
using UnityEngine;

public class TapjoyManager
{
	private static TapjoyManager instance;
	private readonly HashSet<int> answered = new HashSet<int>();

	public static TapjoyManager GetInstance()
	{
		if (instance == null) instance = new TapjoyManager();
		return instance;
	}

	public void EnableLogging(bool enable) { }
	public bool RequestGetTapPoints() { answered.Add(4); return true; }
	public bool RequestGetFeaturedApp() { answered.Add(1); return true; }
	public bool RequestSpendTapPoints(int points) { answered.Add(8); return true; }
	public bool DidResponseReceived(int request) { return answered.Contains(request); }
	public bool DidRequestFailed(int request) { return false; }
	public int GetTotalTapPoints() { return 0; }
	public void HideBannerAd() { }
}

public class BillingFacade
{
	private static BillingFacade instance;

	public static BillingFacade getInstance()
	{
		if (instance == null) instance = new BillingFacade();
		return instance;
	}

	// nothing is paid here
	public bool buy(string sku)
	{
		Debug.Log("Billing: " + sku + " not bought");
		return false;
	}
}

public class BillingFacadeObject
{
	public enum Estado { IDLE, PROCESSANDO, SUCESSO, CANCELADO, FALHA }

	public static List<string> purchasedList = new List<string>();
	public static List<string> refundedList = new List<string>();
	public static Estado status = Estado.IDLE;
}

public static class SendStatistics
{
	public static void send(string eventName) { Debug.Log("Statistics: " + eventName); }
}

public static class HookedViews
{
	public static void RemoveRate() { }
}
