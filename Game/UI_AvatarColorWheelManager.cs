/*
 * Keeps references to the avatar customizer, an actor mesh and four NGUI colour wheels. On manager
 * start it points the actor at the player the avatar viewer has spawned.
 */
#region Using Directives

using UnityEngine;

#endregion

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_AvatarColorWheelManager : ManagedBehaviour
{
    public UI_AvatarCustomizer m_avatarCustomizer;
    public ActorMesh m_actor;

    public FENSANOR.NGUI.UIColorWheel m_Color1;
    public FENSANOR.NGUI.UIColorWheel m_Color2;
    public FENSANOR.NGUI.UIColorWheel m_Eyes;
    public FENSANOR.NGUI.UIColorWheel m_Patterns;

    public override void MStart()
    {
        base.MStart();
        // Reads UI_AvatarViewer.instance without a null check, so the viewer must exist before
        // MStart runs.
        m_actor = UI_AvatarViewer.instance.spawnedPlayer;
    }

    private void SetColor_Avatar1(Color InColor)
    {
    }

    private void SetColor_Avatar2(Color InColor)
    {
    }

    private void SetColor_Eyes()
    {
    }

    private void SetColor_Patterns(Color InColor)
    {
    }
}
