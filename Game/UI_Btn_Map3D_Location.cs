/*
 * Marker data read by UI_Btn_Map3D.Setup. On awake it adds a disabled 0.2 s TweenColor and gathers
 * every child MeshRenderer. It then finds the "labelParent" child and destroys that child's
 * existing children, so the button's label and timer can be reparented there.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_Map3D_Location : ManagedBehaviour
{
	public UI_Window_Map3D.EButtonType type;
	public UI_Window_Map3D.ELands land;
	public Transform transformBuildingName;
	public bool isNew;
	public MeshRenderer[] meshRenderers;
	
	public float iconHeight = 42;
	
	[RootSelector("Level ID", "LevelChartData", false, false)]
	public string levelID;
	
	public override void MAwake ()
	{
		base.MAwake ();
		
		TweenColor tween = gameObject.AddComponent<TweenColor>();
		tween.duration = 0.2f;
		tween.enabled = false;
		
		meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
		
		transformBuildingName = transform.Find("labelParent");
		
		if (transformBuildingName != null)
		{
			for (int i = 0; i < transformBuildingName.childCount; i++)
			{
				Transform child = transformBuildingName.GetChild(i);
				Destroy(child.gameObject);
			}
		}
	}
}
