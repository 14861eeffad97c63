/*
 * Finds by reflection each class in the IServerSave assembly that implements IServerSave, stores
 * its static instance and its SyncToServer, SaveToServer and LoadFromServer methods, then fans
 * calls out to all of them. Init must run before the other methods; Awake calls it, and each call
 * rebuilds all four maps. GetServerSave packs each type's non-empty dictionary under the type name
 * into one JSON string. LoadServerSave unpacks that string from "save_string" and merges each
 * type's section into the data it passes on.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using MiniJSON;

public class ServerSave : Singleton<ServerSave>
{

	private void Awake(){
		Init ();
	}

	protected static Dictionary<Type, object> instances = new Dictionary<Type, object>();
	protected static Dictionary<Type, MethodInfo> syncToServerMethods = new Dictionary<Type, MethodInfo>();
	protected static Dictionary<Type, MethodInfo> saveToServerMethods = new Dictionary<Type, MethodInfo>();
	protected static Dictionary<Type, MethodInfo> loadFromServerMethods = new Dictionary<Type, MethodInfo>();

	public static void Init()
	{
		instances = new Dictionary<Type, object>();
		syncToServerMethods = new Dictionary<Type, MethodInfo>();
		saveToServerMethods = new Dictionary<Type, MethodInfo>();
		loadFromServerMethods = new Dictionary<Type, MethodInfo>();

		Type iServerSave = typeof(IServerSave);

		var types = iServerSave.Assembly.GetTypes().Where(t => iServerSave.IsAssignableFrom(t) && t.IsClass);
		foreach ( Type type in types)
		{
			// The type, or a base class through FlattenHierarchy, must expose a public static
			// "instance" property; the value read now is kept, so a type whose instance is null at
			// Init is skipped by every later call.
			instances.Add (type, type.GetProperty ("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).GetValue(null, null));

			// Dictionary.Add throws on a repeated key; recreating the maps at the top lets Init
			// run more than once.
			syncToServerMethods.Add (type, type.GetMethod ("SyncToServer"));
			saveToServerMethods.Add (type, type.GetMethod ("SaveToServer"));
			loadFromServerMethods.Add (type, type.GetMethod ("LoadFromServer"));
		}
	}

	public static void SyncToServer(Dictionary<string, object> data)
	{
		if (data != null)
		{
			foreach (Type type in instances.Keys)
			{
				if (instances [type] != null)
				{
					// Every instance gets the same dictionary, so any change one makes is visible
					// to those invoked after it.
					syncToServerMethods [type].Invoke(instances [type], new object[] { data });
				}
			}
		}
	}

	public static string GetServerSave()
	{
		var saveData = new Dictionary<string, object>();

		foreach (Type type in instances.Keys)
		{
			if (instances [type] != null)
			{
				var dict = new Dictionary<string, object>();
				// Each type fills a fresh dictionary and empty ones are dropped; a type returning
				// {"gold":5} yields {"TypeName":{"gold":5}} in the JSON.
				saveToServerMethods [type].Invoke(instances [type], new object[] { dict });
				if (dict.Count > 0)
					saveData.Add(type.Name, dict);
			}
		}
		return Json.Serialize (saveData);
	}

	public static void LoadServerSave(Dictionary<string, object> allSaveDicts){

		if (allSaveDicts == null)
			return;

		Dictionary<string, object> tempDicts = new Dictionary<string, object> ();

		// The packed JSON is parsed and then removed from the caller's dictionary, so no type
		// receives it; if it does not parse to an object, tempDicts becomes null and no sections
		// are merged.
		if (allSaveDicts.ContainsKey ("save_string")) {
			try{
				string dataJson = allSaveDicts ["save_string"].ToString ();
				if (!string.IsNullOrEmpty (dataJson))
					tempDicts = Json.Deserialize (dataJson) as Dictionary<string, object>;

				allSaveDicts.Remove ("save_string");
			} catch (Exception e) {
				GHDebug.LogError (e.StackTrace);
			}
		}

		foreach (Type type in instances.Keys) {
			if (instances [type] != null) {
				Dictionary<string, object> allDicts = allSaveDicts;
                
				// Top-level keys win over the same keys in the type's section: top {"a":1} with
				// section {"a":2,"b":3} gives {"a":1,"b":3}; working on a copy keeps one type's
				// keys from reaching another.
				if (tempDicts != null && tempDicts.ContainsKey (type.Name)) {
					var dicts = tempDicts [type.Name] as Dictionary<string, object>;
					if (dicts != null) {
						allDicts = new Dictionary<string, object> (allSaveDicts);
						foreach (var d in dicts) {
							if (!allDicts.ContainsKey (d.Key)) {
								allDicts.Add (d.Key, d.Value);
							}
						}
					}
				}

				// A type without its own section receives the shared incoming dictionary itself.
				loadFromServerMethods [type].Invoke (instances [type], new object[] { allDicts });
			}
		}
    }
}
