/*
 * Builds and refreshes the level-select row. SetupScreen must run first: it instantiates one page
 * per level template, spaced by horizontalOffset, and shows stars and progress for each level up
 * to and including the first level with no stars. Pages after that are left as the prefab has
 * them. ShowScreen then rechecks reward icons and lock state, shows the play button only on the
 * current level when it is reachable, and animates and plays sounds only for stars newly earned
 * since the last result.
 */
using UnityEngine;

namespace MiniGames.HiddenImage
{
    public class HiddenImageUILevelSelectManager : MonoBehaviour
    {
        public HiddenImageUILevelSelectPage levelPagePrefab;
        private HiddenImageGameManager _game;
        private HiddenImageLevelManager _level;
        private HiddenImageUILevelSelectPage[] _levelPages;
        public HiddenImageUILevelSelectPage[] levelPages
        {
            get { return _levelPages; }
        }
        public float horizontalOffset = 320;

        public void SetupScreen()
        {
        	_game = MiniGameBase<HiddenImageGameManager, HiddenImageData>.instance;
            _level = _game.levelManager;
            // Pages are indexed like levelTemplates, which is also how the level manager's Start
            // sizes its star and progress arrays.
            _levelPages = new HiddenImageUILevelSelectPage[_level.levelTemplates.Length];

            // Turns true after the first level with zero stars; that level is still unlocked, and
            // every later one skips the unlock block.
            bool lastDigit = false;

            for(int i = 0, count = _levelPages.Length; i < count; i++)
            {
                HiddenImageUILevelSelectPage newLevelPage = Instantiate(levelPagePrefab);
                newLevelPage.transform.parent = transform;
                newLevelPage.transform.localPosition = new Vector3(horizontalOffset * i, 0.0f, 0.0f);
                newLevelPage.levelImage.mainTexture = _level.levelTemplates[i].levelSelectIcon;
                newLevelPage.levelIndex = i;
                newLevelPage.rewardChq(i);

            // Locked, starred, & progress bar assets only turn on for current level chq
                if(!lastDigit)
                {	// show icons
                	newLevelPage.obj_level_Locked.SetActive(false);
                    newLevelPage.obj_level_LockedImage.SetActive(false);

                    // Stars nest: star 2 shows only together with star 1, and star 3 and the
                    // three-star image only at exactly 3.
                    if(_level.levelsStarsEarned[i] >= 1)
                    {
                        newLevelPage.obj_level_star1.SetActive(true);
                        UIUtils.PlayTweenGroup(newLevelPage.obj_level_star1, 100001, true);
                        
                        if(_level.levelsStarsEarned[i] >= 2)
                        {
                            newLevelPage.obj_level_star2.SetActive(true);
                            UIUtils.PlayTweenGroup(newLevelPage.obj_level_star2, 100011, true);

                            if(_level.levelsStarsEarned[i] == 3)
                            {
                                newLevelPage.obj_level_star3.SetActive(true);
                                UIUtils.PlayTweenGroup(newLevelPage.obj_level_star3, 100021, true);

                                newLevelPage.obj_levelImage_threeStars.SetActive(true);
                            }
                        }
                    }
					newLevelPage.obj_level_Progress.SetActive(true);
                    // The bar value is progress divided by 4.0, so a progress of 3 gives 0.75.
                    newLevelPage.prog_levelProgress.value = _level.levelsProgress[i] / 4.0f;
                }
                if(_level.levelsStarsEarned[i] == 0) lastDigit = true;

            // Assign page to array
                _levelPages[i] = newLevelPage;
            }
            // Deactivated only after all copies are made, since Instantiate copies the active
            // state.
            levelPagePrefab.gameObject.SetActive(false);
            ShowScreen();
        }

        public void ShowScreen()
        {
            bool lastDigit = false;

            for(int i = 0, count = _levelPages.Length; i < count; i++)
            {
                _levelPages[i].rewardChq(i);

                if(!lastDigit)
                {
					_levelPages[i].obj_level_Locked.SetActive(false);
					_levelPages[i].obj_level_LockedImage.SetActive(false);
                }

                if(i == _level.currentLevelIndex)
                {
                	HiddenImageAudio.PlayLevelSelected();

                    if(!lastDigit)
                    {
                        _levelPages[i].toggleButton(true);
                    }

                    if(_level.levelsStarsEarned[i] >= 1)
                    {
                        // Only thresholds crossed by the last result play. With lastStarsEarned 1
                        // and starsEarned 3, star 1 is skipped while stars 2 and 3 animate.
                        if(_game.lastStarsEarned == 0 && _game.starsEarned >= 1)
                        {
                            _levelPages[i].obj_level_star1.SetActive(true);
                            UIUtils.PlayTweenGroup(_levelPages[i].obj_level_star1, 10000, true);
                            HiddenImageAudio.PlayStar1(0.5f);
                        }
                        
                        if(_level.levelsStarsEarned[i] >= 2)
                        {
                            if(_game.lastStarsEarned <= 1 && _game.starsEarned >= 2)
                            {
                                _levelPages[i].obj_level_star2.SetActive(true);
                                UIUtils.PlayTweenGroup(_levelPages[i].obj_level_star2, 10001, true);
                                HiddenImageAudio.PlayStar2(1.0f);
                            }
                            
                            if(_game.lastStarsEarned <= 2 && _game.starsEarned == 3)
                            {
                                _levelPages[i].obj_level_star3.SetActive(true);
                                UIUtils.PlayTweenGroup(_levelPages[i].obj_level_star3, 10002, true);
                                HiddenImageAudio.PlayStar3(1.5f);
                            }
                        }
                    }

                    _levelPages[i].obj_level_Progress.SetActive(true);
                    _levelPages[i].prog_levelProgress.value = _level.levelsProgress[i] / 4.0f;
                }
                else _levelPages[i].toggleButton(false);

                if(_level.levelsStarsEarned[i] == 0) lastDigit = true;
            }
        }
    }
}
