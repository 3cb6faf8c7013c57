/// <summary>
/// Bundles three jump-detection tuning values for a race AI; the int distance argument is stored as
/// a float.
/// </summary>
public class HorseRaceAIProfile
{
	public int	_jumpDetectionProbability;
	public float _jumpDetectionDelay;
	public float _jumpDetectionDistance;
	
	public HorseRaceAIProfile(int jumpDetect, float jumpDetectDelay, int jumpDetectDistance)
	{
		_jumpDetectionProbability	= jumpDetect;
		_jumpDetectionDelay			= jumpDetectDelay;
		_jumpDetectionDistance		= jumpDetectDistance;
	}	
}
