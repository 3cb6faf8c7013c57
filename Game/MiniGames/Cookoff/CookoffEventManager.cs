/*
 * Relays cookoff gameplay events to listeners. Four C# delegates carry the draggable item or
 * modifier that was dragged or dropped, and thirteen parameterless UnityEvents mark tutorial
 * steps. Code that performs an action calls the matching Send method on the singleton. Tutorial
 * code can fetch any step's UnityEvent by enum through GetAction, then add or remove listeners
 * without naming the field.
 */
using DG.DeInspektor.Attributes;
using UnityEngine;
using UnityEngine.Events;

namespace MiniGames.Cookoff
{
    public class CookoffEventManager : SingletonManagedBehaviour<CookoffEventManager>
    {
        /// <summary>
        /// GetAction maps each value to exactly one of the UnityEvent fields below, so a new value
        /// needs both a new field and a new case there.
        /// </summary>
        public enum TutorialEvent
        {
            CustomerFinished,
            FruitToCustomer,
            PineappleBowlToMat,
            FruitToBowl,
            IceToBlender,
            FruitToBlender,
            BlenderToCup,
            CupToCherrySodaMachine,
            BucketToPopcornMachine,
            ItemToFryer,
            ItemToFoodTray,
            TrashFruitBowl,
            TipCollected,
        }

        /// <summary>
        /// These are code-only subscriptions that stay null until something subscribes with +=,
        /// which is why each of the four item senders checks for null before invoking.
        /// </summary>
        public System.Action<CookoffDraggableItem> OnDItemDragged;
        public System.Action<CookoffDraggableModifier> OnModItemDragged;
        public System.Action<CookoffDraggableItem> OnDItemDropped;
        public System.Action<CookoffDraggableModifier> OnModItemDropped;
        
        /// <summary>
        /// Invoke on each of these runs both the persistent listeners set in the Inspector and any
        /// listeners added at runtime with AddListener.
        /// </summary>
        public UnityEvent OnCustomerFinished;
        public UnityEvent OnFruitDraggedToCustomer;
        public UnityEvent OnPineappleBowlDraggedToMat;
        public UnityEvent OnFruitToBowl;
        public UnityEvent OnIceToBlender;
        public UnityEvent OnFruitToBlender;
        public UnityEvent OnBlenderToCup;
        public UnityEvent OnCupToCherrySodaMachine;
        public UnityEvent OnBucketToPopcornMachine;
        public UnityEvent OnItemToFryer;
        public UnityEvent OnItemToFoodTray;
        public UnityEvent OnTrashFruitBowl;
        public UnityEvent OnTipCollected;

        /// <summary>
        /// Overloads are chosen at compile time by argument type, so a CookoffDraggableItem reaches
        /// only OnDItemDragged and a CookoffDraggableModifier reaches only OnModItemDragged.
        /// </summary>
        public void SendDragItemEvent(CookoffDraggableItem inItem)
        {
            if (OnDItemDragged != null)
            {
                OnDItemDragged.Invoke(inItem);
            }
        }

        public void SendDragItemEvent(CookoffDraggableModifier inItem)
        {
            if (OnModItemDragged != null)
            {
                OnModItemDragged.Invoke(inItem);
            }
        }

        /// <summary>
        /// This is the drop counterpart of the drag overloads; nothing is sent while there are no
        /// subscribers.
        /// </summary>
        public void SendDropItemEvent(CookoffDraggableItem inItem)
        {
            if (OnDItemDropped != null)
            {
                OnDItemDropped.Invoke(inItem);
            }
        }

        public void SendDropItemEvent(CookoffDraggableModifier inItem)
        {
            if (OnModItemDropped != null)
            {
                OnModItemDropped.Invoke(inItem);
            }
        }

        /// <summary>
        /// Returns the UnityEvent object itself rather than invoking it, so callers can attach or
        /// detach listeners for a step chosen at runtime.
        /// </summary>
        public UnityEvent GetAction(TutorialEvent inEvent)
        {
            switch (inEvent)
            {
                case TutorialEvent.CustomerFinished:
                    return OnCustomerFinished;
                case TutorialEvent.FruitToCustomer:
                    return OnFruitDraggedToCustomer;
                case TutorialEvent.PineappleBowlToMat:
                    return OnPineappleBowlDraggedToMat;
                case TutorialEvent.FruitToBowl:
                    return OnFruitToBowl;
                case TutorialEvent.IceToBlender:
                    return OnIceToBlender;
                case TutorialEvent.FruitToBlender:
                    return OnFruitToBlender;
                case TutorialEvent.BlenderToCup:
                    return OnBlenderToCup;
                case TutorialEvent.CupToCherrySodaMachine:
                    return OnCupToCherrySodaMachine;
                case TutorialEvent.BucketToPopcornMachine:
                    return OnBucketToPopcornMachine;
                case TutorialEvent.ItemToFryer:
                    return OnItemToFryer;
                case TutorialEvent.ItemToFoodTray:
                    return OnItemToFoodTray;
                case TutorialEvent.TrashFruitBowl:
                    return OnTrashFruitBowl;
                case TutorialEvent.TipCollected:
                    return OnTipCollected;
            }
            // Reached only for a value with no case, such as an integer cast to TutorialEvent;
            // that value falls back to the fruit-to-customer event rather than null.
            return OnFruitDraggedToCustomer;
        }

        /// <summary>
        /// Each of the per-step senders below takes no arguments, so any of them can also be picked
        /// as the target of another Inspector-configured UnityEvent.
        /// </summary>
        public void SendCustomerFinishedEvent()
        {
            OnCustomerFinished.Invoke();
        }

        public void SendFruitDraggedToCustomerEvent()
        {
            OnFruitDraggedToCustomer.Invoke();
        }

        public void SendPineappleBowlDraggedToMatEvent()
        {
            OnPineappleBowlDraggedToMat.Invoke();
        }

        public void SendFruitToBowlEvent()
        {
            OnFruitToBowl.Invoke();
        }

        public void SendIceToBlenderEvent()
        {
            OnIceToBlender.Invoke();
        }

        public void SendFruitToBlenderEvent()
        {
            OnFruitToBlender.Invoke();
        }

        public void SendBlenderToCupEvent()
        {
            OnBlenderToCup.Invoke();
        }

        public void SendCupToCherrySodaMachineEvent()
        {
            OnCupToCherrySodaMachine.Invoke();
        }

        public void SendBucketToPopcornMachineEvent()
        {
            OnBucketToPopcornMachine.Invoke();
        }

        public void SendItemToFryerEvent()
        {
            OnItemToFryer.Invoke();
        }

        public void SendItemToFoodTrayEvent()
        {
            OnItemToFoodTray.Invoke();
        }

        public void SendTrashFruitBowlEvent()
        {
            OnTrashFruitBowl.Invoke();
        }

        public void SendOnTipCollectedEvent()
        {
            OnTipCollected.Invoke();
        }
    }
}
