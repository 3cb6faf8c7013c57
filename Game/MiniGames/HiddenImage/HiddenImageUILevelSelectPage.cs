/*
 * Holds one level-select page's star, lock, progress, play and reward objects, which the select
 * manager switches on and off. Every frame the page scales itself by its horizontal world
 * position. rewardChq shows a pending or a received reward icon when rewards are on and the level
 * matches a prize level, and hides both icons otherwise.
 */
using UnityEngine;

namespace MiniGames.HiddenImage
{
    public class HiddenImageUILevelSelectPage : MonoBehaviour
    {
        public GameObject	obj_level_star1;
        public GameObject	obj_level_star2;
        public GameObject	obj_level_star3;
        public GameObject	obj_levelImage_threeStars;

        public GameObject	obj_level_Locked;
        public GameObject	obj_level_LockedImage;

        public GameObject	obj_level_Progress;
        public UIProgressBar	prog_levelProgress;

        public GameObject	obj_levelPlayButton;
        public UIButton		btn_levelPlay;

        public UITexture	levelImage;
        
        public GameObject	levelRewardIcon;
        public GameObject	levelRewardReceivedIcon;
        
        public int		levelIndex
        {
            get;
            set;
        }
        
        private Vector3		_scale;

        private HiddenImageGameManager _game;

        void Start()
        {
            scaleItem();
            _game = MiniGameBase<HiddenImageGameManager, HiddenImageData>.instance;
        }

        void Update ()
        {
            scaleItem();
        }

        void scaleItem()
        {
            // Scale falls with distance from world x 0: 1.5 at x 0, 1 at x ±1, and 0 from ±3
            // outward. Only x and y are set, so z keeps the _scale default of 0.
            _scale.y = _scale.x = Mathf.Max(0.0f, 1.5f - Mathf.Abs(transform.position.x) * 0.5f);
            transform.localScale = _scale;
        }

        public void toggleButton(bool inOn)
        {
            if(inOn)
            {
                obj_levelPlayButton.SetActive(true);
                btn_levelPlay.gameObject.SetActive(true);
            }
            else
            {
                btn_levelPlay.gameObject.SetActive(false);
                obj_levelPlayButton.SetActive(false);
            }
        }

        /// <summary>
        /// The select manager calls this right after Instantiate, before Start has run, so the game
        /// reference is fetched here if it is still missing.
        /// </summary>
        public void rewardChq(int inIndex)
        {
            if(!_game)
			{
				_game = MiniGameBase<HiddenImageGameManager, HiddenImageData>.instance;
			}
            if(!_game.useRewards)
            {
            	levelRewardReceivedIcon.SetActive(false);
            	levelRewardIcon.SetActive(false);
            	return;
            }

            int rewardIndex = -1;

            // Linear search for this level among the prize levels; rewardIndex stays -1 when there
            // is no match. Example: inIndex 4 matches an entry of 5.
            for(int i = 0, count = MiniGameBase<HiddenImageGameManager, HiddenImageData>.data.prizeLevels.Length; i < count; i++)
            {
            	if(inIndex + 1 == MiniGameBase<HiddenImageGameManager, HiddenImageData>.data.prizeLevels[i])	// prize levels are numbered from 1, level indices from 0
            	{
            		rewardIndex = i;
            		break;
            	}
            }
            // level is prize level
            if(rewardIndex >= 0)
            {
            	// Completion is looked up by the prize entry's position, not by the level index.
            	bool levelBeaten = MiniGameUserData.HiddenImage.GetPrizeLevelCompleted(rewardIndex);

            	levelRewardIcon.SetActive(!levelBeaten);
            	levelRewardReceivedIcon.SetActive(levelBeaten);
            }
            else
            {
            	levelRewardIcon.SetActive(false);
            	levelRewardReceivedIcon.SetActive(false);
            }
        }
    }
}
