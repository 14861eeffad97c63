public interface ISavableGlobal : ISavable<ISavableGlobal>
{
}
