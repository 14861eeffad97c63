/// <summary>
/// T is constrained to itself, so each type writes and reads a SaveDict of its own type.
/// </summary>
public interface ISavable<T> where T : ISavable<T>
{
    // load and save from/to dict
    void SaveToSaveDict(SaveDict<T> writeToThis);
    void LoadFromSaveDict(SaveDict<T> readFromThis);
}
