using System;

/// <summary>
/// Names the manager whose start-up a ManagedBehaviour waits for, e.g.
/// [ManagedBehaviourManager("AJPWWindowManager")]: its MAwake, MStart and MUpdate calls are held
/// until that manager has initialised.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class ManagedBehaviourManagerAttribute : Attribute
{
	public string managerName { get; private set; }

	public ManagedBehaviourManagerAttribute(string inManagerName)
	{
		managerName = inManagerName;
	}
}
