// Stand-in for the TrajectorySimulation trajectory-preview script, not the script itself. It is a
// plain component on the object the program shows and hides; it draws no path.
using UnityEngine;

public class TrajectorySimulation : MonoBehaviour
{
}
