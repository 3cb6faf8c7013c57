/*
 * Runs a single cookoff stage. After a level and stage are chosen, StartStage loads the level
 * data, moves the camera and builds the customer and tip slots, and StartGameplay resets the
 * counters and opens input. Each update advances a stage clock that spawns customers at their
 * configured times, pausing while a customer with a negative wait duration is present. Customers
 * report back through GiveTip and their leave event; when the last one leaves, a delayed routine
 * clears the stage, computes a star rank from the collected tips, stores it and shows the results.
 * Produced and dragged items are tracked so they can be destroyed when the stage ends or a drag is
 * abandoned.
 */
using DG.DeInspektor.Attributes;
using DG.Tweening;
using MiniGames.Cookoff;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace MiniGames.Cookoff
{
    /// <summary>
    /// A large tip pays highTipAmount and a small one pays lowTipAmount, and highTipAmount times
    /// the customer count is the stage's maximum score.
    /// </summary>
    [Serializable]
    public class CookoffData : MiniGameData
    {
        public int lowTipAmount = 5; 
        public int highTipAmount = 10; 
    }

    public class CookoffGameManager : MiniGameBase<CookoffGameManager, CookoffData>
    {
        #region Variables
        /// <summary>
        /// Input is blocked by disabling this raycaster, because without it physics objects receive
        /// no pointer events.
        /// </summary>
        [SerializeField] private PhysicsRaycaster _raycaster;
        [SerializeField] private CookoffLevel _chosenLevel;
        [SerializeField] private int _stageNum;
        /// <summary>
        /// Indexed by CookoffLevel through EnumListAttribute.EnumValueToIndex, with one entry per
        /// level.
        /// </summary>
        [SerializeField, EnumList(typeof(CookoffLevel), 0.35f)] private CookoffLevelData[] _levelObjects;
        /// <summary>
        /// Holds one order prefab per CookoffOrderItem value, looked up the same way by
        /// GenerateOrderList.
        /// </summary>
        [SerializeField, EnumList(typeof(CookoffOrderItem), 0.35f)] private CookoffOrder[] _cookoffOrderPrefabs;

        private CookoffStageData _currentStageConfig;
        private CookoffLevelData _currentLevel;
        /// <summary>
        /// Holds items created during play that were registered through ItemProduced, so
        /// RemoveCurrentStage can destroy any still in the scene.
        /// </summary>
        private List<GameObject> _producedItems = new List<GameObject>();

        [SerializeField] private CookoffUIManager _uiManager;
        [SerializeField] private CookoffItemDisabler _itemDisabler;

        [SerializeField] private CookoffCustomer _customerPrefab;
        /// <summary>
        /// StartStage rebuilds this with one slot per configured customer position, and a
        /// customer's index here also selects its tip slot.
        /// </summary>
        private List<CustomerSlot> _customerSlots = new List<CustomerSlot>();
        
        [SerializeField] private CookoffTip _smallTipPrefab;
        [SerializeField] private CookoffTip _largeTipPrefab;
        private List<TipSlot> _tipSlots = new List<TipSlot>();
        public System.Action OnStageStarted;
        public System.Action OnStageCleared;

        private int _totalTipsCollected;
        private bool _gameplayStarted;
        private float _stageTimer;
        /// <summary>
        /// Also serves as the index of the next customer entry to spawn from the stage config.
        /// </summary>
        private int _spawnedCustomerCount;
        private int _finishedCustomerCount;
        private bool _timelessCustomerPresent;
        /// <summary>
        /// Set when StageCompletedRoutine starts waiting and cleared by RemoveCurrentStage, so
        /// clearing the stage during the 5-second wait cancels the results.
        /// </summary>
        private bool _continueCompleteRoutineAfterDelay;

        /// <summary>
        /// Holds the best rank per stage, keyed by UserVarDefID, for stages completed this session;
        /// it is checked before the saved user data and is used to count trophies.
        /// </summary>
        public Dictionary<string, int> _rankCache = new Dictionary<string, int>();
        
        /// <summary>
        /// Holds the items currently being dragged; MUpdate and focus loss destroy anything still
        /// listed once no mouse button is held.
        /// </summary>
        public List<CookoffDraggableItem> currentlyDraggedItems = new List<CookoffDraggableItem>();
        #endregion

        #region Properties
        public CookoffLevel ChosenLevel => _chosenLevel;
        public CookoffStageData CurrentStageConfig => _currentStageConfig;
        /// <summary>
        /// A one-based number for display, while _stageNum itself is zero-based.
        /// </summary>
        public int CurrentStageNum => _stageNum + 1;
        public CookoffUIManager UIManager => _uiManager;
        public CookoffItemDisabler ItemDisabler => _itemDisabler;
        public bool GameplayStarted => _gameplayStarted;
        #endregion

        #region Unity Event Methods

        public override void MStart()
        {
            base.MStart();
            _uiManager.ShowLevelSelect();
            _raycaster.enabled = false;
        }

        /// <summary>
        /// The spawn clock advances only while a stage is loaded, gameplay has started and no
        /// timeless customer is waiting, so such a customer freezes the schedule until it leaves.
        /// At most one customer spawns per frame; if several are due, the rest follow on later
        /// frames.
        /// </summary>
        public override void MUpdate()
        {
            base.MUpdate();
            
            if (_currentStageConfig != null && _gameplayStarted && !_timelessCustomerPresent)
            {
                _stageTimer += Time.deltaTime;

                // check if we should spawn the next customer
                if (_spawnedCustomerCount < _currentStageConfig.Customers.Count && _stageTimer >= _currentStageConfig.Customers[_spawnedCustomerCount].SpawnTime)
                {
                    SpawnCustomer();;
                }
            }
            
            
            // Once neither mouse button is held, every item still in the dragged list is untracked
            // and destroyed without animation.
            if (currentlyDraggedItems.Count > 0 && (!Input.GetMouseButton(0) && !Input.GetMouseButton(1)))
            {
                for (int i = 0; i < currentlyDraggedItems.Count; i++)
                {
                    DestroyItem(currentlyDraggedItems[i].gameObject, false);
                }

                currentlyDraggedItems.Clear();
            }
        }
        
        protected override void OnApplicationFocus(bool inFocus)
        {
            // Losing focus discards every dragged item the same way a released button does, before
            // the base handler runs.
            if (inFocus == false)
            {
                for (int i = 0; i < currentlyDraggedItems.Count; i++)
                {
                    DestroyItem(currentlyDraggedItems[i].gameObject, false);
                }

                currentlyDraggedItems.Clear();
            }
            
            base.OnApplicationFocus(inFocus);
        }

        #endregion
        
        public void SelectLevel(CookoffLevel inlevel)
        {
            _chosenLevel = inlevel;
        }

        /// <summary>
        /// Tool to get a copy of the minigame stage configurations from Unity (super handy if you already set everything up in editor and need hardcoded data)
        /// </summary>
        [DeMethodButton]
        void CopySageConfigurations()
        {
            // Builds a text dump of every stage in the first two level entries, listing each
            // customer's spawn time, wait duration, slot index and orders, and puts it on the
            // system clipboard; it expects _levelObjects to hold at least two entries.
            string buf = string.Empty;

            var level = _levelObjects[0];
            for (int i = 0; i < level.StageConfigurations.Count; i++)
            {
                var stageConfig = level.StageConfigurations[i];

                buf += "Juice Hut Stage " + (i + 1) + "\n";
                for (int j = 0; j < stageConfig.Customers.Count; j++)
                {
                    var customerData = stageConfig.Customers[j];
                    
                    buf += $"\tSpawnTime: {customerData.SpawnTime}, Wait Duration: {customerData.WaitDuration}, Slot Index: {customerData.SlotIndex}\n\t\tOrders:\n";
                    for (int k = 0; k < customerData.OrderList.Count; k++)
                    {
                        buf += "\t\t" + customerData.OrderList[k].ToString() + "\n"; 
                    }

                    buf += "\n";
                }
                
                // extra spacing
                buf += "\n";
            }

            buf += "**************************************************\n";
            level = _levelObjects[1];
            for (int i = 0; i < level.StageConfigurations.Count; i++)
            {
                var stageConfig = level.StageConfigurations[i];

                buf += "Movie Theater " + (i + 1) + "\n";
                for (int j = 0; j < stageConfig.Customers.Count; j++)
                {
                    var customerData = stageConfig.Customers[j];
                    
                    buf += $"\tSpawnTime: {customerData.SpawnTime}, Wait Duration: {customerData.WaitDuration}, Slot Index: {customerData.SlotIndex}\n\t\tOrders:\n";
                    for (int k = 0; k < customerData.OrderList.Count; k++)
                    {
                        buf += "\t\t" + customerData.OrderList[k].ToString() + "\n"; 
                    }

                    buf += "\n";
                }
                
                // extra spacing
                buf += "\n";
            }

            GUIUtility.systemCopyBuffer = buf;
        }

        /// <summary>
        /// Returns the stage list for the level set by SelectLevel, whether or not StartStage has
        /// run.
        /// </summary>
        public List<CookoffStageData> GetCurrentStageConfigs()
        {
            return _levelObjects[EnumListAttribute.EnumValueToIndex<CookoffLevel>(_chosenLevel)].StageConfigurations;
        }

        public void SelectStage(int inStageNumber)
        {
            _stageNum = inStageNumber;
        }

        public void SelectNextStage()
        {
            _stageNum++;
        }

        /// <summary>
        /// Reads _currentLevel, so StartStage must have run first. With 3 stages, _stageNum 1 gives
        /// true and _stageNum 2 gives false.
        /// </summary>
        public bool HasNextStage()
        {
            return _stageNum < _currentLevel.StageConfigurations.Count - 1;
        }
        
        /// <summary>
        /// Checks the last stage of the JuiceHut level: a rank from this session's cache takes
        /// precedence, otherwise the saved rank is read, and any rank above zero unlocks the
        /// theater.
        /// </summary>
        public bool TheaterIsUnlocked()
        {
            var hutLevelData = _levelObjects[EnumListAttribute.EnumValueToIndex<CookoffLevel>(CookoffLevel.JuiceHut)];
            var lastHutStage = hutLevelData.StageConfigurations[hutLevelData.StageConfigurations.Count - 1];
            
            //rank
            if (instance._rankCache.TryGetValue(lastHutStage.UserVarDefID, out var rank) == false)
                rank = MiniGameUserData.Cookoff.GetRank(lastHutStage);

            return rank > 0;
        }

        public void BlockInput(bool inBlockInput)
        {
            _raycaster.enabled = !inBlockInput;
        }

        /// <summary>
        /// Loads a stage but does not zero the spawn clock or counters or enable input;
        /// StartGameplay does that, which is why RestartCurrentStage calls both in this order.
        /// </summary>
        public void StartStage(CookoffLevel inLevel, int inStageNumber)
        {
            _chosenLevel = inLevel;
            _stageNum = inStageNumber;

            if (inLevel == CookoffLevel.JuiceHut)
            {
                CookoffAudio.PlayMusicSmoothieShack();
            }
            else
            {
                CookoffAudio.PlayMusicTheater();
            }
            _currentLevel = _levelObjects[EnumListAttribute.EnumValueToIndex<CookoffLevel>(inLevel)];

            Camera.main.transform.position = _currentLevel.CameraPosition;
            // An out-of-range stage number is clamped, so 7 with 3 stages loads index 2, while
            // _stageNum keeps the raw value.
            _currentStageConfig = _currentLevel.StageConfigurations[Mathf.Clamp(inStageNumber, 0, _currentLevel.StageConfigurations.Count-1)];

            _customerSlots.Clear();
            for (int i = 0; i < _currentStageConfig.CustomerPositions.Count; i++)
            {
                _customerSlots.Add(new CustomerSlot(_currentStageConfig.CustomerPositions[i]));
            }

            _tipSlots.Clear();
            for (int i = 0; i < _currentStageConfig.TipPositions.Count; i++)
            {
                _tipSlots.Add(new TipSlot(_currentStageConfig.TipPositions[i]));
            }

            //starting the thing
            if (OnStageStarted != null)
            {
                OnStageStarted();
            }

            // From here on MUpdate advances _stageTimer, which only StartGameplay sets back to
            // zero.
            _gameplayStarted = true;
        }

        public void RestartCurrentStage()
        {
            StartStage(_chosenLevel, _stageNum);
            StartGameplay();
        }

        /// <summary>
        /// Resets per-run state; because _spawnedCustomerCount is also the next-customer index, it
        /// has to be zero before spawning resumes.
        /// </summary>
        public void StartGameplay()
        {
            _stageTimer = 0f;
            _spawnedCustomerCount = 0;
            _totalTipsCollected = 0;
            _finishedCustomerCount = 0;
            _raycaster.enabled = true;
        }
        
        [ContextMenu("Remove Current Stage")]
        public void RemoveCurrentStage()
        {
            // Cleared first so that a pending StageCompletedRoutine skips its results after its
            // wait.
            _continueCompleteRoutineAfterDelay = false;
            for (int i = 0; i < _customerSlots.Count; i++)
            {
                if (_customerSlots[i].customer != null)
                {
                    Destroy(_customerSlots[i].customer.gameObject);
                }
            }
            _customerSlots.Clear();
            
            for (int i = 0; i < _tipSlots.Count; i++)
            {
                if (_tipSlots[i].tip != null)
                {
                    Destroy(_tipSlots[i].tip.gameObject);
                }
            }
            _tipSlots.Clear();
            
            for (int i = 0; i < _producedItems.Count; i++)
            {
                Destroy(_producedItems[i]);
            }
            _producedItems.Clear();
            currentlyDraggedItems.Clear();
            
            //ending the thing
            if (OnStageCleared != null)
            {
                OnStageCleared();
            }

            // Stops the spawn clock and input but leaves _currentStageConfig set, which
            // StageCompletedRoutine relies on after calling this method.
            _gameplayStarted = false;
            _timelessCustomerPresent = false;
            _gameTime = 0f;
            _raycaster.enabled = false;
        }

        /// <summary>
        /// Adds the tip's amount and refreshes the score against the stage maximum of customers
        /// times highTipAmount, then frees the tip slot holding this tip.
        /// </summary>
        public void TipCollected(CookoffTip inTip)
        {
            // A tip worth exactly highTipAmount plays the large-tip sound.
            CookoffAudio.PlayCollectTip(inTip.TipAmount == data.highTipAmount);
            _totalTipsCollected += inTip.TipAmount;
            _uiManager.UpdateScore(_totalTipsCollected, _currentStageConfig.Customers.Count * data.highTipAmount);
            for (int i = 0; i < _customerSlots.Count; i++)
            {
                if (_tipSlots[i].tip == inTip)
                {
                    _tipSlots[i].tip = null;
                    break;
                }
            }
        }

        public void ItemProduced(GameObject inProducedItem)
        {
            _producedItems.Add(inProducedItem);
        }

        /// <summary>
        /// Untracks the item at once, then either destroys it immediately or shrinks it to zero
        /// scale over 0.1 s with an InBack ease and destroys it when the tween completes.
        /// </summary>
        public void DestroyItem(GameObject inItemToDestroy, bool inAnimate = true)
        {
            _producedItems.Remove(inItemToDestroy);

            if (inAnimate)
            {
                inItemToDestroy.transform.DOScale(0f, 0.1f).OnComplete(() =>
                {
                    Destroy(inItemToDestroy);
                }).SetEase(Ease.InBack);
            }
            else
            {
                Destroy(inItemToDestroy);
            }
        }

        public bool ItemIsTracked(GameObject inItemToCheck)
        {
            return _producedItems.Contains(inItemToCheck);
        }

        /// <summary>
        /// Takes the customer entry at index _spawnedCustomerCount, puts the customer at the
        /// level's spawn point, passes the configured slot position to Setup and subscribes
        /// OnCustomerLeave before counting it.
        /// </summary>
        private void SpawnCustomer()
        {
            var customerData = _currentStageConfig.Customers[_spawnedCustomerCount];
            var customerSlot = _customerSlots[customerData.SlotIndex];
            var newCustomer = Instantiate(_customerPrefab);
            newCustomer.transform.position = _currentLevel.CustomerSpawnPosition;
            customerSlot.customer = newCustomer;
            newCustomer.OnCustomerLeave += OnCustomerLeave;
            newCustomer.Setup(GenerateOrderList(customerData), customerSlot.position, customerData.WaitDuration, customerData.TutorialData);
            _spawnedCustomerCount++;

            // A negative wait duration marks a timeless customer, which pauses the spawn clock in
            // MUpdate.
            if (customerData.WaitDuration < 0)
            {
                _timelessCustomerPresent = true;
            }
        }

        /// <summary>
        /// Maps each order enum in the customer entry to its prefab; repeated enums yield the same
        /// prefab repeated.
        /// </summary>
        private List<CookoffOrder> GenerateOrderList(CustomerData inCustomerData)
        {
            List<CookoffOrder> newOrderList = new List<CookoffOrder>();
            
            for (int i = 0; i < inCustomerData.OrderList.Count; i++)
            {
                newOrderList.Add(_cookoffOrderPrefabs[EnumListAttribute.EnumValueToIndex<CookoffOrderItem>(inCustomerData.OrderList[i])]);
            }

            return newOrderList;
        }

        /// <summary>
        /// Returns the same product as the score maximum, so 4 customers at highTipAmount 10 give
        /// 40; it indexes with _stageNum without clamping.
        /// </summary>
        public int MaxTipAmountForStage()
        {
            return _levelObjects[EnumListAttribute.EnumValueToIndex<CookoffLevel>(_chosenLevel)].StageConfigurations[_stageNum].Customers.Count * data.highTipAmount;
        }

        private void SpawnLargeTip(CookoffCustomer inCustomer)
        {
            var newTip = Instantiate(_largeTipPrefab);
            // Uses the tip slot paired with this customer's slot and replaces any uncollected tip
            // there.
            var tipSlot = GetAvailableTipSlot(inCustomer);
            newTip.Setup(inCustomer.transform, tipSlot.position, data.highTipAmount);
            tipSlot.tip = newTip;
            CookoffAudio.PlayCustomerPayLarge();
        }

        private void SpawnSmallTip(CookoffCustomer inCustomer)
        {
            var newTip = Instantiate(_smallTipPrefab);
            var tipSlot = GetAvailableTipSlot(inCustomer);
            newTip.Setup(inCustomer.transform, tipSlot.position, data.lowTipAmount);
            tipSlot.tip = newTip;
            CookoffAudio.PlayCustomerPaySmall();
        }

        /// <summary>
        /// Frees the customer's slot, then rescans the remaining customers so the timeless flag
        /// stays set if another present customer has a negative WaitTime.
        /// </summary>
        private void OnCustomerLeave(CookoffCustomer inCustomer)
        {
            //customer slot
            for (int i = 0; i < _customerSlots.Count; i++)
            {
                if (_customerSlots[i].customer == inCustomer)
                {
                    _customerSlots[i].customer = null;
                    break;
                }
            }

            _timelessCustomerPresent = false;
            
            for (int i = 0; i < _customerSlots.Count; i++)
            {
                if (_customerSlots[i].customer != null && _customerSlots[i].customer.WaitTime < 0)
                {
                    _timelessCustomerPresent = true;
                }
            }
            
            //increment
            _finishedCustomerCount++;
            // When every configured customer has left, StageCompletedRoutine starts. Otherwise, if
            // no slot holds a customer, the clock jumps to 3 s before the next spawn: a timer at
            // 10 with the next spawn at 20 becomes 17, while a timer at 18 stays 18. The next
            // index is valid there, because spawned equals finished and finished is below the
            // total.
            if (_finishedCustomerCount == _currentStageConfig.Customers.Count)
            {
                GCR.instance.StartCoroutine(StageCompletedRoutine());
            }
            else if (NoCurrentCustomers())
            {
                //I wanna keep the pacing up
                //so if when any customer leaves, and there are no customers currently in the slots,
                //speed up the clock to the next wave of customers
                _stageTimer = Mathf.Max(_stageTimer, NextSpawnTime() - 3f);
            }
        }
        
        /// <summary>
        /// A WaitProgress of 0.5 or less earns a large tip, below 1 a small one, and 1 or more
        /// nothing; for example 0.5 gives large, 0.8 gives small and 1.0 gives none.
        /// </summary>
        public void GiveTip(CookoffCustomer inCustomer)
        {
            if (inCustomer.WaitProgress <= 0.50f) // if they get it early, the player gets a large tip
            {
                SpawnLargeTip(inCustomer);
            }
            else if(inCustomer.WaitProgress < 1f)// if they get it late, the player gets a small tip
            {
                SpawnSmallTip(inCustomer);
            }
        }

        private bool NoCurrentCustomers()
        {
            return _spawnedCustomerCount == _finishedCustomerCount;
        }

        private float NextSpawnTime()
        {
            return _currentStageConfig.Customers[_spawnedCustomerCount].SpawnTime;
        }

        private CustomerSlot GetAvailableCustomerSlot()
        {
            if (_customerSlots[_spawnedCustomerCount % _customerSlots.Count].customer == null)
            {
                return _customerSlots[_spawnedCustomerCount % _customerSlots.Count];
            }
            else // shouldn't really get here, but if it does there is no free slot
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the customer's slot index and uses the same index in the tip slot list; an
        /// uncollected tip still in that slot is destroyed so the new tip replaces it.
        /// </summary>
        private TipSlot GetAvailableTipSlot(CookoffCustomer inCustomer)
        {
            var index = _customerSlots.FindIndex(slot => slot.customer == inCustomer);
            if (_tipSlots[index].tip != null)
            {
                Destroy(_tipSlots[index].tip.gameObject);
                _tipSlots[index].tip = null;
            }
            return _tipSlots[index];
        }

        /// <summary>
        /// Waits 5 s, then clears the stage and ranks the run. The rank counts how many thresholds
        /// were met at 50%, 75% and 100% of the maximum: with 4 customers and highTipAmount 10 the
        /// maximum is 40, and 35 tips meets 20 and 30 but not 40, giving rank 2.
        /// </summary>
        private IEnumerator StageCompletedRoutine()
        {
            _continueCompleteRoutineAfterDelay = true;
            yield return new WaitForSeconds(5f);
            if (_continueCompleteRoutineAfterDelay)
            {
                RemoveCurrentStage();

                //get star count
                float tipsNeededForThreeStar = _currentStageConfig.Customers.Count * data.highTipAmount;
                float tipsNeededForTwoStar = tipsNeededForThreeStar * .5f;
                float tipsNeededForOneStar = tipsNeededForThreeStar * .75f;

                int foundRank = 0;
                if (_totalTipsCollected >= tipsNeededForTwoStar)
                {
                    foundRank++;
                }
                if (_totalTipsCollected >= tipsNeededForOneStar)
                {
                    foundRank++;
                }
                if (_totalTipsCollected >= tipsNeededForThreeStar)
                {
                    foundRank++;
                }

                Debug.Log("Stage Completed!!!");
                // The cache keeps the better of this run's rank and the saved rank, while
                // SetHighRank receives only this run's rank.
                var existingRank = MiniGameUserData.Cookoff.GetRank(_currentStageConfig);
                if (_rankCache.ContainsKey(_currentStageConfig.UserVarDefID))
                {
                    _rankCache[_currentStageConfig.UserVarDefID] = Mathf.Max(foundRank, existingRank);
                }
                else
                {
                    _rankCache.Add(_currentStageConfig.UserVarDefID, Mathf.Max(foundRank, existingRank));
                }
                
                //found rank
                int foundTrophies = 0;
                // A trophy is counted for each cached stage at rank 3 or more, so only stages
                // completed this session count.
                foreach (var rank in _rankCache.Values)
                {
                    if (rank >= 3)
                        foundTrophies++;
                }
                
                SendAchievementUpdate(foundTrophies, false);
                MiniGameUserData.Cookoff.SetHighRank(_currentStageConfig, foundRank);
                // The total tips collected are passed to GiveGems as the reward amount.
                GiveGems(_totalTipsCollected);

                _uiManager.ShowLevelComplete(_totalTipsCollected, foundRank);

                if(_chosenLevel == CookoffLevel.JuiceHut)
                {
                    CookoffAudio.PlaySmoothieResultsStinger();
                }
                else
                {
                    CookoffAudio.PlayTheaterResultsStinger();
                }
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawSphere(_levelObjects[(int)_chosenLevel].CustomerSpawnPosition, 1f);
        }
    }

    /// <summary>
    /// Pairs a world position with the customer occupying it; a null customer means the slot is
    /// free.
    /// </summary>
    public class CustomerSlot
    {
        public Vector3 position;
        public CookoffCustomer customer;

        public CustomerSlot(Vector3 inPosition)
        {
            position = inPosition;
            customer = null;
        }
    }

    /// <summary>
    /// The tip counterpart of CustomerSlot; a null tip means nothing is waiting to be collected
    /// there.
    /// </summary>
    public class TipSlot
    {
        public Vector3 position;
        public CookoffTip tip;

        public TipSlot(Vector3 inPosition)
        {
            position = inPosition;
            tip = null;
        }
    }
}
