/// <summary>
/// The game's object cache (Core.objectCacheManager).
/// </summary>
public class ObjectCacheManager : CoreObjectCacheManager
{
	public new static ObjectCacheManager instance
	{
		get { return SingletonManagerBase<ObjectCacheManager>.instance; }
	}
}
