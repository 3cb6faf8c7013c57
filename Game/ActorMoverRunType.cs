/// <summary>
/// Gait allowed on a surface (WorldSurfaceDef column MoveType): walk only, run only, or walk and run
/// by distance.
/// </summary>
public enum ActorMoverRunType
{
	WalkAndRun = 0,
	Walk = 1,
	Run = 2
}
