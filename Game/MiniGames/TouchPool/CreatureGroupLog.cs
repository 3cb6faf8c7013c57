/*
 * Shows one creature group's log page from TouchPoolGame state: a stamp for each captured creature
 * id, the group count, and one of three reward objects. Each enable re-reads that state. The
 * reward moves from not found to found once every stamp's creature is captured, and to opened once
 * redeemed, which the open button records.
 */
using UnityEngine;

namespace MiniGames.TouchPool
{
    public class CreatureGroupLog : MonoBehaviour
    {
        public CreatureType groupCreatureType;
        public UITexture[] creatureStamps;
        public UIButton creatureIconButton;
        public UILabel totalCreatureCount;
        public GameObject rewardNotFound;
        public GameObject rewardFound;
        public GameObject rewardOpened;

        private TouchPoolGame _game;

        private void OnEnable()
        {
            _game = TouchPoolGame.instance;
            UpdateCreatureGroupLog();
        }

        public void BtnClicked_OpenReward()
        {
            _game.SetCreatureRewardRedeemed(groupCreatureType);
            rewardNotFound.SetActive(false);
            rewardFound.SetActive(false);
            rewardOpened.SetActive(true);
        }

        public void BtnClicked_ShowFactsForGroup()
        {
            // Opens facts for the lowest captured id, for example 2 when only 2 and 3 are
            // captured. With none captured it falls back to id 0.
            int creatureId = 0;
            for (int i = 0; i < creatureStamps.Length; i++)
            {
                if (_game.GetCreatureCaptured(groupCreatureType, i))
                {
                    creatureId = i;
                    break;
                }
            }

            _game.uiManager.ShowFactPopup(groupCreatureType, creatureId);
        }

        private void UpdateCreatureGroupLog()
        {

            int count = _game.GetCreatureCount(groupCreatureType);

            if (totalCreatureCount != null)
            {
                totalCreatureCount.text = count.ToString();
            }

            // The stamp index doubles as the creature id. With an empty stamp array,
            // hasAllCreatures stays true and foundAnyCreatures stays false.
            bool hasAllCreatures = true;
            bool foundAnyCreatures = false;

            for (int i = 0; i < creatureStamps.Length; i++)
            {
                bool captured = _game.GetCreatureCaptured(groupCreatureType, i);
                hasAllCreatures = hasAllCreatures && captured;
                foundAnyCreatures = foundAnyCreatures || captured;

                creatureStamps[i].gameObject.SetActive(captured);
            }

            // Exactly one of the three reward objects ends up active.
            if (hasAllCreatures)
            {
                rewardNotFound.SetActive(false);
                bool rewardRedeemed = _game.GetCreatureRewardRedeemed(groupCreatureType);
                rewardFound.SetActive(!rewardRedeemed);
                rewardOpened.SetActive(rewardRedeemed);
            }
            else
            {
                rewardNotFound.SetActive(true);
                rewardFound.SetActive(false);
                rewardOpened.SetActive(false);
            }

            if(creatureIconButton)
            {
                // The icon button works only once at least one creature of the group is captured.
                creatureIconButton.enabled = foundAnyCreatures;
            }
        }
    }
}
