/*
 * Empty managed behaviour registered under AJPWWindowManager, with no state or logic.
 */
using FENSANOR.NGUI;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_AchievementCategoryItem : ManagedBehaviour
{
}
