using UnityEngine;

namespace MiniGames.Scooped
{
    /// <summary>
    /// Shows a cone by filling each display scoop with up to two selections in order.
    /// </summary>
    public class DisplayCone : MonoBehaviour
    {
        public DisplayScoop[] scoops;

        public void ShowDisplayCone (ScoopedSelectionType[] selections)
        {
            transform.localPosition = Vector3.zero;
            int selectionsIndex = 0;
            for (int i = 0; i < scoops.Length; i++)
            {
                ScoopedSelectionType selectionOne = ScoopedSelectionType.None;
                ScoopedSelectionType selectionTwo = ScoopedSelectionType.None;
                // Each scoop takes one selection, plus the next if it is a topping
                // (Topping_ChocolateSyrup or higher). Slots past the end get None.
                if (selectionsIndex < selections.Length)
                {
                    selectionOne = selections[selectionsIndex++];
                    if (selectionsIndex < selections.Length && (int)selections[selectionsIndex] >= (int)ScoopedSelectionType.Topping_ChocolateSyrup) //If its not a FLAVOR,just  ignore so we dont throw away an overflow.
                    {
                        selectionTwo = selections[selectionsIndex++];
                    }
                }
                scoops[i].SetScoop(selectionOne, selectionTwo);
            }
        }
    }

}
