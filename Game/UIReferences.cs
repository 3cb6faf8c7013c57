using UnityEngine;

/// <summary>
/// This class is used to hold a list of objects just for references. This way a
/// behavior can be built up from outside sources that normally are not visible to
/// other behaviors.
/// Example:
/// 	A button has 2 sounds that it can play. They're just non-scene sounds built
/// 	ahead of time and stored as prefabs. These have no listener, so they can
/// 	be fire and forget and play overlapping sounds.
/// 	
/// 	So we create a parent UIReferences and stored the button + its prefabs as children.
/// </summary>
public class UIReferences : MonoBehaviour
{
	/// <summary>
	/// Objects kept only to hold references. Nothing in this class reads them.
	/// </summary>
	public UnityEngine.Object[] sharedReferences;
}
