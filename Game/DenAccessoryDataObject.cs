using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bundled data of one den item: objects attached to named nodes (with optional e-book, minigame
/// or tap-emote logic), social spots that come alive after enough avatar actions nearby, a tap
/// emote, a portal (effects, name plates, triggers, touchables), pet-toy behaviour, an AI agent,
/// and whether its animation always plays.
/// </summary>
public class DenAccessoryDataObject : ScriptableObject
{
	public enum ECustomLogic
	{
		NONE = 0,
		EBOOK = 1,
		MINIGAME = 2,
		TAPEMOTE = 3
	}

	public enum PetToyType
	{
		None = 0,
		Attach = 1,
		Animated = 2,
		Perch = 3
	}

	[System.Serializable]
	public class AttachmentInfo
	{
		public string attachNodeName = string.Empty;
		public GameObject objectReference;
		public Vector3 localPosition = Vector3.zero;
		public Vector3 localRotation = Vector3.zero;
		public ECustomLogic customLogic = ECustomLogic.NONE;
		public string minigameRef = string.Empty;
		public List<string> tapEmoteIDs = new List<string>();
	}

	[System.Serializable]
	public class InteractiveAction
	{
		public string interactiveAction = string.Empty;
	}

	[System.Serializable]
	public class SocialInfo : AttachmentInfo
	{
		public float interactiveRadius;
		public int interactiveCount;
		public List<InteractiveAction> interactiveActions = new List<InteractiveAction>();
	}

	[System.Serializable]
	public class SocialEmoteInfo
	{
		public GameObject gameObject;
		public List<string> tapEmoteIDs = new List<string>();
	}

	[System.Serializable]
	public class PortalPiece
	{
		public GameObject prefab;
		public Vector3 position = Vector3.zero;
		public Vector3 rotation = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	[System.Serializable]
	public class PortalInfo
	{
		public PortalPiece[] portalFX;
		public PortalPiece[] portalName;
		public PortalPiece[] portalTrigger;
		public PortalPiece[] portalTouchable;
	}

	[System.Serializable]
	public class PetToyInfo
	{
		public PetToyType petToyType = PetToyType.None;
		public string actorAnimationID = string.Empty;
		public Vector3 attachOffset = Vector3.zero;
		public bool usePetAttachOnAnimatedToy;
	}

	public List<AttachmentInfo> attachmentInfo = new List<AttachmentInfo>();
	public List<SocialInfo> socialInfo = new List<SocialInfo>();
	public SocialEmoteInfo socialEmote = new SocialEmoteInfo();
	public PortalInfo portalInfo = new PortalInfo();
	public PetToyInfo petToyInfo = new PetToyInfo();
	public DenAI.AgentInfo aiAgentInfo = new DenAI.AgentInfo();
	public bool forceAnimate;
}
