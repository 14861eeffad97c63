/*
 * Describes one global event: its server id and type, whether it is in effect, its start, end and
 * last-claim times, its task list and its logic object. The dates default to 100 days after
 * creation.
 */
using System;
using System.Collections.Generic;

public class GlobalEventInfo {
	public bool inEffect = false;
	public string globalEventTypeServerID = string.Empty;
	public GlobalEventType globalEventType = GlobalEventType.None;
	public DateTime startDate = GHTime.currentTimeUTC.AddDays(100);
	public DateTime endDate = GHTime.currentTimeUTC.AddDays(100);
	public DateTime lastClaimDate = GHTime.currentTimeUTC.AddDays(100);
	public List<GlobalEventTaskInfo> eventTaskList = new List<GlobalEventTaskInfo>();
	public GlobalEventLogic globalEventLogic;
}
