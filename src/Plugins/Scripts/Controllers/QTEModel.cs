using System.Collections.Generic;

public class QTEModel : Singleton<QTEModel>
{
	public Dictionary<QTEType, QTEInfo> allQTEInfo { get; private set; }
	//the talent that unlocks each quick-time event (none: always there)
	private Dictionary<QTEType, TalentID> qteTalents;

	private void Awake()
	{
		ParseQTEInfo();
	}

	//QTEInfo data: each quick-time event, the talent that unlocks it (none: always there) and its timings in seconds
	private void ParseQTEInfo()
	{
		allQTEInfo = new Dictionary<QTEType, QTEInfo>(GHComparers.QTETypeComparer);
		qteTalents = new Dictionary<QTEType, TalentID>(GHComparers.QTETypeComparer);
		InfoDoc infoDoc = InfoDocs.GetInfoDoc("QTEInfo");
		for (int row = 0; infoDoc != null && row < infoDoc.GetRowCount(); row++)
		{
			QTEType type = QTEType.None;
			if (!infoDoc.TryGetCell<QTEType>(row, "QTEType", out type) || type == QTEType.None)
			{
				continue;
			}
			QTEInfo info = new QTEInfo();
			info.cooldownTime = infoDoc.TryGetCellOrDefault(row, "CooldownTime", 0f);
			info.expireTime = infoDoc.TryGetCellOrDefault(row, "ExpireTime", 0f);
			info.randomness = infoDoc.TryGetCellOrDefault(row, "Randomness", 0f);
			allQTEInfo[type] = info;
			qteTalents[type] = infoDoc.TryGetCellOrDefault(row, "Talent", TalentID.None);
		}
	}

	public bool IsQTEUnlocked(QTEType type)
	{
		if (!allQTEInfo.ContainsKey(type))
		{
			return false;
		}
		TalentID talent = qteTalents[type];
		return talent == TalentID.None || Singleton<SkillTreeModel>.instance.GetTalentLevel(talent) > 0;
	}

	public QTEType GetQTETypeFromTalent(TalentID talent)
	{
		foreach (KeyValuePair<QTEType, TalentID> pair in qteTalents)
		{
			if (talent != TalentID.None && pair.Value == talent)
			{
				return pair.Key;
			}
		}
		return QTEType.None;
	}
}
