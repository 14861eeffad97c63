/*
 * Defines a string-keyed save dictionary with typed lookups, and a FullSerializer processor that
 * lets SaveFile prepare itself before writing and after reading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FullSerializer;

#region Generic Save Dictionary
public class SaveDict<H> : Dictionary<string, object> where H : ISavable<H>
{
	/// <summary>
	/// Starts true, and nothing in this class changes it.
	/// </summary>
	public bool isEmpty = true;

	public SaveDict()
	{
	}

	public SaveDict(Dictionary<string, object> dict)
	{
		foreach (KeyValuePair<string, object> pair in dict)
		{
			this.Add(pair.Key, pair.Value);
		}
	}

	/// <summary>
	/// Both lookups delegate to GHTool, passing this dictionary as the source.
	/// </summary>
	public T GetValueOrDefault<T>(string key, [Optional] T valueIfNotFound)
	{
		return GHTool.GetValueOrDefault<T>(key, this, valueIfNotFound);
	}

	public T GetValueOrEmpty<T>(string key) where T : new()
	{
		return GHTool.GetValueOrEmpty<T>(key, this);
	}
}
#endregion Generic Save Dictionary

public class SaveFileProcessor : fsObjectProcessor //Converts types that serializer cannot serialize (alternative is to do it class by class)
{
	#region Methods

	/// <summary>
	/// Matches SaveFile exactly, not types derived from it.
	/// </summary>
	public override bool CanProcess(Type type)
	{
		return type == typeof(SaveFile);
	}

	/// <summary>
	/// PrepareForSave runs before the object is written and PrepareForLoad after it is read, giving
	/// SaveFile a hook at each end.
	/// </summary>
	public override void OnBeforeSerialize(Type storageType, object instance)
	{
		SaveFile saveFile = (SaveFile)instance;

		saveFile.PrepareForSave();
	}

	public override void OnAfterDeserialize(Type storageType, object instance)
	{
		SaveFile saveFile = (SaveFile)instance;

		saveFile.PrepareForLoad();
	}
	#endregion Methods
}
