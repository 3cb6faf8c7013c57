/*
 * Contract for objects that can check and then apply a ModificationType coming from a modifier
 * GameObject.
 */
using UnityEngine;

namespace MiniGames.Cookoff
{
    public interface ICookoffModifiable
    {
        void Modify(ModificationType inModificationType, GameObject inModifier);
        bool CanBeModifiedBy(ModificationType inModificationType, GameObject inModifier);
    }
}
