/// <summary>
/// A pool of LWF animation objects (effects, swipes)
/// </summary>
public class LWFQueue : RecycleQueue<RecyclableLWFWrapper>
{
}
