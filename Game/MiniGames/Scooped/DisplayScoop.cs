/*
 * Shows one scoop with a flavor material and at most one topping, or hides the object entirely
 * when the flavor is None. Each call first hides every topping, then applies the flavor material
 * and turns on the chosen topping.
 */
using UnityEngine;

namespace MiniGames.Scooped
{
  public class DisplayScoop : MonoBehaviour 
  {
    public Material[] flavors;
    public Animation[] toppings;
    public Renderer scoopRenderer;

    public void SetScoop(ScoopedSelectionType inFlavor, ScoopedSelectionType inTopping)
    {
      // The object is hidden before the None check, so a None flavor leaves it hidden.
      this.gameObject.SetActive(false);

      if(inFlavor == ScoopedSelectionType.None)
        return;
      
      this.gameObject.SetActive(true);
      
      for(int i = 0; i < toppings.Length; i++)
      {
        toppings[i].playAutomatically = false;
        toppings[i].gameObject.SetActive(false);
      }

      // The enum's integer value indexes flavors directly, so that array must follow the enum's
      // flavor order.
      int cIndex = (int)inFlavor;
      Material cMaterial = flavors[cIndex];
      if(scoopRenderer)
      {
        scoopRenderer.material = cMaterial;
      }
            
      if(inTopping != ScoopedSelectionType.None)
      {
        // Topping slots are fixed: syrup at 0, sprinkles at 1, chips at 2. Any other topping value
        // leaves all toppings hidden.
        GameObject cTopping = null;
        if(inTopping == ScoopedSelectionType.Topping_ChocolateSyrup)
        {
          cTopping = toppings[0].gameObject;
        }
        else if(inTopping == ScoopedSelectionType.Topping_Sprinkles)
        {
          cTopping = toppings[1].gameObject;
        }
        else if(inTopping == ScoopedSelectionType.Topping_ChocalteChips)
        {
          cTopping = toppings[2].gameObject;
        }


        if(cTopping)
        {
          cTopping.SetActive(true);
        }
      }            
    }
  }
}
