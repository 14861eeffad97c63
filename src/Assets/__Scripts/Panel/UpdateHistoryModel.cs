using System.Collections.Generic;

public class UpdateHistoryModel : Singleton<UpdateHistoryModel>
{
	//version and what changed in it, in the order of the UpdateHistoryInfo data (newest first)
	public List<KeyValuePair<string, string>> allUpdates { get; private set; }

	private void Awake()
	{
		allUpdates = new List<KeyValuePair<string, string>>();
		InfoDoc infoDoc = InfoDocs.GetInfoDoc("UpdateHistoryInfo");
		for (int row = 0; infoDoc != null && row < infoDoc.GetRowCount(); row++)
		{
			string version;
			string changes;
			if (infoDoc.TryGetCell<string>(row, "Version", out version) && infoDoc.TryGetCell<string>(row, "Changes", out changes))
			{
				allUpdates.Add(new KeyValuePair<string, string>(version, changes));
			}
		}
	}
}
