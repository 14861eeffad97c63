/*
 * Contract for syncing, saving and loading state through a string-keyed dictionary.
 */
using System.Collections.Generic;

public interface IServerSave
{
    void SyncToServer(Dictionary<string, object> saveDict);
    void SaveToServer(Dictionary<string, object> saveDict);
    void LoadFromServer(Dictionary<string, object> saveDict);
}
