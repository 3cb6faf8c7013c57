/*
 * Drives one customer through a visit: it spawns a random avatar, walks it to a target spot, shows
 * up to four order icons in a speech bubble, then counts down a patience timer on each MUpdate. An
 * item dropped on the customer is checked against the remaining orders; a match removes that order
 * and gives back a quarter of the patience. The last match starts the leave routine, and so does
 * the timer running out. The drop zone stays disabled while walking in and leaving, so drops only
 * land while waiting. Leaving picks a reaction from wait progress, requests a tip, waits for the
 * tutorial processor, raises OnCustomerLeave and walks off before destroying itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MiniGames.Cookoff
{
    [RequireComponent(typeof(CookoffTutorialProcessor))]
    public class CookoffCustomer : CookoffItemDestroyer
    {
        /// <summary>
        /// Walk speed in world units per second, shared by all customers; each tween's duration is
        /// its distance divided by this, so 20 units at 10 takes 2 seconds.
        /// </summary>
        public static float tweenSpeed = 10f;

        [SerializeField]
        private GameObject _modelGroup;
        [SerializeField]
        private GameObject _orderGroup;
        [SerializeField]
        private Transform _orderParent;
        [SerializeField]
        private UIPanel _uiRoot;
        [SerializeField]
        private Gradient _progressGradient;
        [SerializeField]
        private cookoff_customerBubbleTemplate _bubble;
        [SerializeField]
        private GameObject _happyBubble;
        [SerializeField]
        private GameObject _angryBubble;
        [SerializeField]
        private GameObject _madBubble;

        /// <summary>
        /// Copies made from the order prefabs given to Setup; filled orders are removed, and an
        /// empty list ends the visit and makes CanReceiveDrop refuse further drops.
        /// </summary>
        private List<CookoffOrder> _orders = new List<CookoffOrder>();
        /// <summary>
        /// Tweened to 0 on arrival and to 0.5 on exit, and pushed to the avatar's move-speed
        /// animation parameter on every tween update.
        /// </summary>
        private float _avatarMoveSpeed = 1f;
        private ActorBase _avatar;

        public Action<CookoffCustomer> OnCustomerLeave;

        /// <summary>
        /// Total patience in seconds; MUpdate only counts down when this is above zero, and Setup
        /// treats a negative value as having no countdown.
        /// </summary>
        private float _waitTime;
        /// <summary>
        /// Seconds used so far; filling an order moves it back, so it can go down as well as up.
        /// </summary>
        private float _waitTimer;
        /// <summary>
        /// True from the end of the walk-in until LeaveRoutine starts; gates the countdown.
        /// </summary>
        private bool _waiting;
        /// <summary>
        /// Kept so MOnDestroy can stop the routine, which is started on GCR.instance rather than on
        /// this component.
        /// </summary>
        private Coroutine _leaveRoutine;

        public float WaitTime
        {
            get { return _waitTime; }
        }

        public float WaitProgress
        {
            // Clamped to 1 so a timer that overshoots by a frame still reads as fully used, e.g.
            // 20.03 of 20 seconds gives 1.
            get { return Mathf.Min(1f, _waitTimer / _waitTime); }
        }

        /// <summary>
        /// Sets up the visit and starts the walk-in. Orders are appended to _orders, so a second
        /// call would add to the earlier ones. Only the first four orders get a bubble slot and
        /// checkmark; any extra still have to be filled but show no icon.
        /// </summary>
        public void Setup(List<CookoffOrder> inOrders, Vector3 inTargetPosition, float inWaitTime, CookoffTutorialData inTutorialData = null)
        {
            // _avatar is assigned here, before the tween callbacks below read it.
            SpawnActor();
            
            _waitTime = inWaitTime;
            _waitTimer = 0f;
            _waiting = false;

            for (int i = 0; i < inOrders.Count; i++)
            {
                // Each order is a fresh instance parented under _orderParent and hidden, so
                // filling it never touches the prefab passed in.
                CookoffOrder order = Instantiate<CookoffOrder>(inOrders[i]);
                order.transform.SetParent(_orderParent, false);
                order.gameObject.SetActive(false);

                _orders.Add(order);
            }

            if (_waitTime < 0f)
            {
                // With no countdown the time label is blanked, and tutorial data, if any, is
                // handed to the required tutorial processor.
                _bubble.lbl_time_blue.text = string.Empty;

                if (inTutorialData != null)
                {
                    CookoffTutorialProcessor processor = GetComponent<CookoffTutorialProcessor>();
                    processor.ProcessTutorial(inTutorialData);
                }
            }

            // Clear all four checkmarks, then for each slot either show it with its order's
            // texture and give that order its checkmark, or hide it when there are fewer orders.
            _bubble.checkmark_order_01.SetActive(false);
            _bubble.checkmark_order_02.SetActive(false);
            _bubble.checkmark_order_03.SetActive(false);
            _bubble.checkmark_order_04.SetActive(false);

            if (_orders.Count > 0)
            {
                _bubble.slot_order_01.gameObject.SetActive(true);
                _bubble.texture_order_01.mainTexture = _orders[0].OrderTexture;
                _orders[0].orderFilledGroup = _bubble.checkmark_order_01;
            }
            else
            {
                _bubble.slot_order_01.gameObject.SetActive(false);
            }

            if (_orders.Count > 1)
            {
                _bubble.slot_order_02.gameObject.SetActive(true);
                _bubble.texture_order_02.mainTexture = _orders[1].OrderTexture;
                _orders[1].orderFilledGroup = _bubble.checkmark_order_02;
            }
            else
            {
                _bubble.slot_order_02.gameObject.SetActive(false);
            }

            if (_orders.Count > 2)
            {
                _bubble.slot_order_03.gameObject.SetActive(true);
                _bubble.texture_order_03.mainTexture = _orders[2].OrderTexture;
                _orders[2].orderFilledGroup = _bubble.checkmark_order_03;
            }
            else
            {
                _bubble.slot_order_03.gameObject.SetActive(false);
            }

            if (_orders.Count > 3)
            {
                _bubble.slot_order_04.gameObject.SetActive(true);
                _bubble.texture_order_04.mainTexture = _orders[3].OrderTexture;
                _orders[3].orderFilledGroup = _bubble.checkmark_order_04;
            }
            else
            {
                _bubble.slot_order_04.gameObject.SetActive(false);
            }

            // Re-lay out the grid now that unused slots may be hidden.
            _bubble.orderGrid.repositionNow = true;


            // The bubble stays hidden and drops are refused until the walk-in sequence completes.
            _orderGroup.SetActive(false);

            gameObject.GetComponent<CookoffDropZone>().enabled = false;
            _modelGroup.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

            // Walk in two legs: along X at constant speed, then along Z easing out while turning
            // to 180 degrees and ramping the walk parameter to 0 over the same time. Both
            // durations use the start position, e.g. from x = 20 to x = 0 at tweenSpeed 10 takes 2
            // seconds.
            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOMoveX(inTargetPosition.x, Mathf.Abs(transform.position.x - inTargetPosition.x) / tweenSpeed).SetEase(Ease.Linear));
            sequence.Append(transform.DOMoveZ(inTargetPosition.z, Mathf.Abs(transform.position.z - inTargetPosition.z) / tweenSpeed).SetEase(Ease.OutQuad));
            sequence.Join(_modelGroup.transform.DORotate(new Vector3(0f, 180f, 0f), 0.25f));
            sequence.Join(DOTween.To(() =>
            {
                return _avatarMoveSpeed;
            }, (float inSpeed) =>
            {
                _avatarMoveSpeed = inSpeed;
            }, 0f, Mathf.Abs(transform.position.z - inTargetPosition.z) / tweenSpeed).SetEase(Ease.Linear).OnUpdate(() =>
            {
                _avatar.Mesh.SetAnimationFloat(ActorMesh.AnimationIDMoveSpeed, _avatarMoveSpeed);
            }));
            // Only on arrival does the customer show the bubble, accept drops and start counting
            // down.
            sequence.OnComplete(() =>
            {
                _orderGroup.SetActive(true);
                UIUtils.PlayTweenGroup(_orderGroup, _bubble._customerBubble_tweenIn, true);
                gameObject.GetComponent<CookoffDropZone>().enabled = true;
                _waiting = true;
                CookoffAudio.PlayCustomerOrder();
            });

            sequence.Play();
        }

        /// <summary>
        /// Plays the enter sound and creates a random avatar far off at x = -100; the load callback
        /// reparents it under the model group at the local origin and sets its walk animation
        /// parameters.
        /// </summary>
        private void SpawnActor()
        {
            CookoffAudio.PlayCustomerEnter();            
            AvatarInfo avatarInfo = AvatarInfo.CreateRandom();
            _avatar = AvatarManager.CreateAvatarNow("35295", avatarInfo, new Vector3(-100f, 0f, 0f), Quaternion.identity, delegate (ActorInfo inActorInfo)
            {
                _avatar.transform.SetParent(_modelGroup.transform);
                _avatar.transform.localScale = Vector3.one;
                _avatar.transform.localRotation = Quaternion.identity;
                _avatar.transform.localPosition = Vector3.zero;
                _avatar.Mesh.SetAnimationFloat(ActorMesh.AnimationIDMoveSpeed, _avatarMoveSpeed);
                _avatar.Mesh.SetAnimationFloat(ActorMesh.AnimationIDWalkType, 0.5f); // Walk
            });
        }

        /// <summary>
        /// Counts down only while waiting with a positive wait time; the bubble billboarding at the
        /// end runs every frame regardless.
        /// </summary>
        public override void MUpdate()
        {
            base.MUpdate();

            if (_waiting && _waitTime > 0)
            {
                // The shown number is remaining seconds truncated plus 1, e.g. 20 s patience with
                // 3.4 s used shows (int)16.6 + 1 = 17. Comparing before and after this frame's
                // step detects when the shown second changes.
                int startInt = (int)(_waitTime - _waitTimer) + 1;

                _waitTimer += Time.deltaTime;
                int timerInt = (int)(_waitTime - _waitTimer) + 1;

                string tentativeTextString = timerInt.ToString();
                _bubble.lbl_time_blue.text = _bubble.lbl_time_red.text = _bubble.lbl_time_yellow.text = tentativeTextString;

                // The tick only sounds in the red phase, once per change of the shown second.
                if (_bubble.obj_customerBubbleBG_red.activeSelf && startInt != timerInt)
                {
                    CookoffAudio.PlayPlayTimeTickRed();
                }

                // Phases by fraction used: above 0.75 red, above 0.5 yellow, otherwise blue. Each
                // branch runs only when its background is not already shown, so its sound plays
                // once per phase change; a filled order can move the timer back and return the
                // bubble to an earlier colour.
                if (_waitTimer / _waitTime > 0.75f && !_bubble.obj_customerBubbleBG_red.activeSelf)
                {
                    _bubble.obj_customerBubbleBG_red.SetActive(true);
                    _bubble.obj_timer_red.SetActive(true);
                    _bubble.obj_customerBubbleBG_yellow.SetActive(false);
                    _bubble.obj_timer_yellow.SetActive(false);
                    _bubble.obj_customerBubbleBG_blue.SetActive(false);
                    _bubble.obj_timer_blue.SetActive(false);

                    CookoffAudio.PlayCustomerAngry();
                }
                else if (_waitTimer / _waitTime > 0.5f && (_waitTimer / _waitTime <= 0.75f) && !_bubble.obj_customerBubbleBG_yellow.activeSelf)
                {
                    _bubble.obj_customerBubbleBG_red.SetActive(false);
                    _bubble.obj_timer_red.SetActive(false);
                    _bubble.obj_customerBubbleBG_yellow.SetActive(true);
                    _bubble.obj_timer_yellow.SetActive(true);
                    _bubble.obj_customerBubbleBG_blue.SetActive(false);
                    _bubble.obj_timer_blue.SetActive(false);

                    CookoffAudio.PlayCustomerImpatient();
                }
                else if (_waitTimer / _waitTime <= 0.5f && !_bubble.obj_customerBubbleBG_blue.activeSelf)
                {
                    _bubble.obj_customerBubbleBG_red.SetActive(false);
                    _bubble.obj_timer_red.SetActive(false);
                    _bubble.obj_customerBubbleBG_yellow.SetActive(false);
                    _bubble.obj_timer_yellow.SetActive(false);
                    _bubble.obj_customerBubbleBG_blue.SetActive(true);
                    _bubble.obj_timer_blue.SetActive(true);

                    CookoffAudio.PlayCustomerSatisfied();
                }                

                // LeaveRoutine clears _waiting before its first yield, and StartCoroutine runs it
                // up to that point at once, so this starts it only one time.
                if (_waitTimer >= _waitTime)
                {
                    _leaveRoutine = GCR.instance.StartCoroutine(LeaveRoutine());
                }
            }

            if (_orderParent.gameObject.activeSelf)
            {
                // Points the bubble's parent along the camera's forward with the camera's up,
                // keeping it parallel to the screen.
                _orderGroup.transform.parent.LookAt(_orderGroup.transform.parent.position + Camera.main.transform.rotation * Vector3.forward,
                                        Camera.main.transform.rotation * Vector3.up);
            }
        }

        protected override bool CanReceiveDrop()
        {
            // Drops are accepted only while at least one order is unfilled.
            return _orders.Count > 0;
        }

        public override void ReceiveDrop(CookoffDraggableItem inItem)
        {
            // A drop fills at most one order, the first that matches; the base receives the item
            // only on a match, after OrderFilled has run.
            for (int i = 0; i < _orders.Count; i++)
            {
                if (_orders[i].MatchesOrder(inItem))
                {
                    // The customer plays its own order sound in OrderFilled, so the item's generic
                    // destroy sound is suppressed.
                    inItem.ShouldPlayItemDestroySound = false;

                    OrderFilled(_orders[i]);
                    base.ReceiveDrop(inItem);
                    break;
                }
            }

            // Whether or not it matched, dropping any of the five fruit modifiers on a customer
            // raises an event.
            CookoffDraggableModifier modifierItem = inItem.GetComponent<CookoffDraggableModifier>();
            if(modifierItem != null)
            {
                if(modifierItem.ModificationType == ModificationType.FruitOrange ||
                    modifierItem.ModificationType == ModificationType.FruitBanana ||
                    modifierItem.ModificationType == ModificationType.FruitBlueberry ||
                    modifierItem.ModificationType == ModificationType.FruitKiwi ||
                    modifierItem.ModificationType == ModificationType.FruitStrawberry)
                {
                    CookoffEventManager.instance.SendFruitDraggedToCustomerEvent();
                }
            }
        }

        /// <summary>
        /// Removes the order and lets it mark itself filled. The last order starts the leave
        /// routine; otherwise a quarter of total patience is refunded, floored at zero, e.g. 20 s
        /// patience with 12 s used drops the timer to 7 s.
        /// </summary>
        private void OrderFilled(CookoffOrder inOrder)
        {
            _orders.Remove(inOrder);
            inOrder.OrderFilled();

            if (_orders.Count == 0)
            {
                CookoffAudio.PlayCustomerOrderComplete();
                _leaveRoutine = GCR.instance.StartCoroutine(LeaveRoutine());
            }
            else
            {
                CookoffAudio.PlayCustomerReceiveOrderItem();
                _waitTimer = Mathf.Max(0f, _waitTimer - (_waitTime * 0.25f));
            }
        }

        private IEnumerator LeaveRoutine()
        {
            CookoffEventManager.instance.SendCustomerFinishedEvent();

            // Raise the UI depth, refuse further drops and stop the countdown so MUpdate cannot
            // start this routine again.
            _uiRoot.depth = 2;
            gameObject.GetComponent<CookoffDropZone>().enabled = false;
            _waiting = false;

            yield return new WaitForSeconds(0.25f);

            _orderGroup.SetActive(false);

            // The reaction depends on progress at this moment: up to half used is happy with a
            // celebrate animation, less than all is medium, a full timer is mad. For example,
            // leaving with 9 of 20 seconds used gives 0.45, which is happy.
            if (WaitProgress <= 0.5f)
            {
                CookoffAudio.PlayCustomerResultHappy();
                _happyBubble.SetActive(true);
                _avatar.Mesh.PlayAnim("PVP_Celebrate");
            }
            else if (WaitProgress < 1f)
            {
                CookoffAudio.PlayCustomerResultMedium();
                _angryBubble.SetActive(true);
            }
            else
            {
                CookoffAudio.PlayCustomerResultAngry();
                _madBubble.SetActive(true);
                _avatar.Mesh.PlayAnim("MinigameMatch3_Instensity");
            }

            yield return new WaitForSeconds(1f);

            CookoffGameManager.instance.GiveTip(this);
            CookoffTutorialProcessor processor = GetComponent<CookoffTutorialProcessor>();

            // Checks once per frame until the tutorial processor reports completion, and only then
            // lets the customer leave.
            while (!processor.TutorialCompleted)
            {
                yield return null;
            }

            // Listeners are told before the walk-out begins, while the object still exists.
            if (OnCustomerLeave != null)
            {
                OnCustomerLeave(this);
            }

            _avatar.Mesh.PlayAnim("Movement");

            // Walk out: after 0.5 s move along Z to 13 while turning to 0 degrees and ramping the
            // walk parameter to 0.5, then along X to 20 facing 90 degrees; the object is destroyed
            // when the sequence ends.
            Sequence exitSequence = DOTween.Sequence();
            exitSequence.Append(transform.DOMoveZ(13f, Mathf.Abs(transform.position.z - 13f) / tweenSpeed).SetDelay(0.5f).SetEase(Ease.Linear));
            exitSequence.Join(_modelGroup.transform.DORotate(Vector3.zero, 0.25f));
            exitSequence.Join(DOTween.To(() =>
            {
                return _avatarMoveSpeed;
            }, (float inSpeed) =>
            {
                _avatarMoveSpeed = inSpeed;
            }, 0.5f, Mathf.Abs(transform.position.z - 13f) / tweenSpeed).SetEase(Ease.Linear).OnUpdate(() =>
            {
                _avatar.Mesh.SetAnimationFloat(ActorMesh.AnimationIDMoveSpeed, _avatarMoveSpeed);
            }));
            exitSequence.Append(transform.DOMoveX(20f, Mathf.Abs(transform.position.x - 20f) / tweenSpeed).SetEase(Ease.Linear));
            exitSequence.Join(_modelGroup.transform.DORotate(new Vector3(0f, 90f, 0f), 0.25f));
            exitSequence.OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }

        public override void MOnDestroy()
        {
            base.MOnDestroy();

            // The routine runs on GCR.instance, so it would carry on after this object is gone
            // unless stopped here.
            if (_leaveRoutine != null)
            {
                GCR.instance.StopCoroutine(_leaveRoutine);
            }
        }
    }
}
