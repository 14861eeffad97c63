// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): nothing is sent; each event is kept, as a line of text,
// in a list that can be read (Events, a stand-in-only member).
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Source = 1,
		Sink = 2
	}

	public static class GameAnalytics
	{
		private static readonly List<string> events = new List<string>();

		// Stand-in only: the events logged so far, oldest first.
		public static List<string> Events
		{
			get { return events; }
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			events.Add(string.Format(CultureInfo.InvariantCulture, "Business:{0}:{1}:{2}:{3}:{4}", currency, amount, itemType, itemId, cartType));
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			events.Add(string.Format(CultureInfo.InvariantCulture, "Resource:{0}:{1}:{2}:{3}:{4}", flowType, currency, amount, itemType, itemId));
		}

		public static void NewDesignEvent(string eventName)
		{
			events.Add("Design:" + eventName);
		}
	}
}
