// Stand-in for the Android billing service (the game's Java activity, whose MainBuy(productId) takes a carrier
// payment); answers unpaid. Nothing can be paid here: every MainBuy is answered at once the way the Java side
// answers, UnityPlayer.UnitySendMessage("Purchase", "OnBuyResult", "<productId>,<code>"), with the not-paid code.
// The activity's other calls (analytics: UsedGold, EarnedGold, DCLevelCount, SetPlayerData) do nothing.
using UnityEngine;

public static class PlatformStore
{
	// Answers the activity's calls from now on (the host calls it when it starts the game, as the device has the service)
	public static void Install()
	{
		AndroidJavaObject.CallHandler = OnCall;
	}

	private static void OnCall(string methodName, object[] args)
	{
		if (methodName == "MainBuy" && args != null && args.Length > 0)
		{
			UnitySendMessage(Purchase.OBJECT_NAME, Purchase.ANSWER_METHOD, args[0] + "," + Purchase.NOT_PAID);
		}
	}

	// What UnityPlayer.UnitySendMessage does: the named object's method gets the string
	private static void UnitySendMessage(string objectName, string methodName, string message)
	{
		GameObject go = GameObject.Find(objectName);
		if (go == null)
		{
			Debug.LogWarning("UnitySendMessage: no object " + objectName);
			return;
		}
		go.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
	}
}
