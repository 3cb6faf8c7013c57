/// <summary>
/// Distance band of an actor from the camera; Medium and Far hide detail.
/// </summary>
public enum ActorMeshLODDistance
{
	Close = 0,
	Medium = 1,
	Far = 2
}
