using System.Collections.Generic;

public class QTEModel : Singleton<QTEModel>
{
	public Dictionary<QTEType, QTEInfo> allQTEInfo { get; private set; }

	private void Awake()
	{
		ParseQTEInfo();
	}

	//QTEInfo data: each quick-time event, the talent that unlocks it (none: always there) and its timings in seconds
	private void ParseQTEInfo()
	{
		allQTEInfo = new Dictionary<QTEType, QTEInfo>(GHComparers.QTETypeComparer);
		InfoDoc infoDoc = InfoDocs.GetInfoDoc("QTEInfo");
		for (int row = 0; row < infoDoc.GetRowCount(); row++)
		{
			QTEType type = QTEType.None;
			if (!infoDoc.TryGetCell<QTEType>(row, "QTEType", out type) || type == QTEType.None)
			{
				continue;
			}
			QTEInfo info = new QTEInfo();
			info.type = type;
			info.talent = infoDoc.TryGetCellOrDefault(row, "Talent", TalentID.None);
			info.cooldownTime = infoDoc.TryGetCellOrDefault(row, "CooldownTime", 0f);
			info.expireTime = infoDoc.TryGetCellOrDefault(row, "ExpireTime", 0f);
			info.randomness = infoDoc.TryGetCellOrDefault(row, "Randomness", 0f);
			allQTEInfo[type] = info;
		}
	}

	public bool IsQTEUnlocked(QTEType type)
	{
		if (!allQTEInfo.ContainsKey(type))
		{
			return false;
		}
		TalentID talent = allQTEInfo[type].talent;
		return talent == TalentID.None || Singleton<SkillTreeModel>.instance.GetTalentLevel(talent) > 0;
	}

	public QTEType GetQTETypeFromTalent(TalentID talent)
	{
		foreach (QTEInfo info in allQTEInfo.Values)
		{
			if (talent != TalentID.None && info.talent == talent)
			{
				return info.type;
			}
		}
		return QTEType.None;
	}
}

public class QTEInfo
{
	public QTEType type;
	public TalentID talent;
	public float cooldownTime;
	public float expireTime;
	public float randomness;
}
