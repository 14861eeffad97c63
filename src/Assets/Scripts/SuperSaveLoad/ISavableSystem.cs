public interface ISavableSystem : ISavable<ISavableSystem>
{
}
