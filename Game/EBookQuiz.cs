/*
 * Runs a multiple-choice quiz together with the small touch handlers it adds at run time. At
 * start, each question's localized text is split into a question and its answers. The answers are
 * shuffled onto labels, and each label gets an EBookQuizAnswer that reports taps back through the
 * static instance. Submit does nothing until every question has an answer; it then shows the
 * correct and wrong marks, compares the percentage right with a balance-chart threshold, and on a
 * pass unlocks the prize. Retry clears the marks and choices. A found bit stops the prize from
 * being offered again once it is claimed. The helper components read EBookQuizGame.instance, which
 * the game sets before adding them.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tap target on one answer label; it stores which question and which shuffled position it stands
/// for.
/// </summary>
public class EBookQuizAnswer : EBookObject
{
    int _quizIdx, _idx;

    public void Setup(int inQuizIdx, int inIdx)
    {
        _quizIdx = inQuizIdx;
        _idx = inIdx;
    }

    /// <summary>
    /// Builds a tappable collider from the quiz game's shared answer settings;
    /// EBookQuizGame.instance and EBookCamera3D.instance must already exist.
    /// </summary>
    public override void MStart()
    {
        base.MStart();

        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.center = EBookQuizGame.instance.answerColliderCenter;
        boxCollider.size = EBookQuizGame.instance.answerColliderSize;
        boxCollider.isTrigger = false;

        touchable = gameObject.AddComponent<Touchable>();
        touchable.colliderRef = boxCollider;
        touchable.isSelectable = false;
        touchable.requiresTapToSelect = false;
        touchable.isDraggable = false;
        touchable.isRotatable = false;
        touchable.isTappable = true;
        touchable.UsesTouchLayerID = "34329";
        touchable.timeBeforeDrag = 0f;
        touchable.customCamera = EBookCamera3D.instance.cachedCamera;
    }

    Touchable touchable;
    /// <summary>
    /// The position sent is the shuffled label index, which Clicked_Answer compares with
    /// Quiz.correctAnswer.
    /// </summary>
    public void TouchTap(Touchable inTouchable)
    {
        EBookQuizGame.instance.Clicked_Answer(_quizIdx, _idx);
    }
}
public class EBookQuizGame : EBookObject
{
    public static EBookQuizGame instance { get; private set; }

    /// <summary>
    /// Scene references and state for one question. SetupAnswers recomputes correctAnswer at start
    /// and SpawnAnswerAnimators fills the three child transforms, so any inspector values for these
    /// are replaced.
    /// </summary>
    [System.Serializable]
    public class Quiz
    {
        public GameObject quizObject;
        [RootSelector("Localization", "LocalizationChartData", false, true)]
        public string localizationID;
        public UILabel labelQuestion;
        /// <summary>
        /// One label per answer slot; the localized string must supply at least as many answers as
        /// there are labels.
        /// </summary>
        public UILabel[] labelAnswers;

        public int correctAnswer;

        /// <summary>
        /// Children of these are indexed by answer position: Correct marks the chosen answer and
        /// Highlight shows the right one, while the first child of Wrong is the cross shown on a
        /// wrong guess.
        /// </summary>
        public Transform childCorrect;
        public Transform childWrong;
        public Transform childHighlight;
    }

    [Header("QUIZ")]
    public Quiz[] quiz;

    [Header("Answer Animators")]
    public GameObject answerAnimatorsPrefab;

    [Header("Buttons")]
    public GameObject submitButtonGameObject;
    public GameObject retryButtonGameObject;

    [Header("Labels")]
    public UILabel labelSubmit;
    public UILabel labelRetry;

    [Header("Prize")]
    public GameObject prizeGameObject;

    [Header("FX")]
    public GameObject fxPrefab;

    [Header("Vars")]
    public bool[] guessed;
    public bool[] _guessedCorrect;

    //SETUP COLLISION
    [Header("Collision")]
    public Vector3 answerColliderCenter = new Vector3(187f, -16f, 0f);
    public Vector3 answerColliderSize = new Vector3(575f, 32f, 0f);

    public Vector3 submitColliderCenter = CoreSharedUtils.Zero;
    public Vector3 submitColliderSize = new Vector3(230f, 75f, 0f);

    public override void MStart()
    {
        base.MStart();
        instance = this;

        //setup all the quiz stuff first
        for (int i = 0; i < quiz.Length; ++i)
        {
            // The localized string holds the question and then the answers, separated by '|', and
            // the first answer listed is the correct one. Example: "Q|A|B|C" gives question Q and
            // answers A, B and C, with A correct. Split always returns at least one element, so
            // the placeholder question is always replaced.
            string question = "?????";
            List<string> answers = new List<string>();
            string aString = LocalizationChartData.GetString(quiz[i].localizationID);
            string[] aStringArray = aString.Split('|');
            for (int j = 0; j < aStringArray.Length; ++j)
            {
                if (j == 0)
                {
                    question = aStringArray[j];
                }
                else
                {
                    answers.Add(aStringArray[j]);
                }
            }

            quiz[i].labelQuestion.text = question;
            SetupAnswers(i, answers);

            SpawnAnswerAnimators(i);
        }

        //Setup buttons
        SetupSubmitButton();

        SetupRetryButton();

        //setup Prize
        StartCoroutine(SetupPrize());

        //setupbools
        _guessedCorrect = new bool[quiz.Length];
        // Sized to one entry per question; Clicked_Answer and Clicked_Submit index these arrays by
        // question.
        guessed = new bool[quiz.Length];
    }

    /// <summary>
    /// The correct text is read before shuffling because ShuffleList empties the list passed in.
    /// Each label gets its shuffled text and an EBookQuizAnswer, and correctAnswer becomes the
    /// label position that holds the correct text. If another answer has the same text, the last
    /// such position wins. Example: answers [A, B, C] shuffled to [C, A, B] give a correctAnswer of
    /// 1.
    /// </summary>
    void SetupAnswers(int inID, List<string> inAnswers)
    {
        string correctAnswer = inAnswers[0];

        List<string> shuffled = ShuffleList(inAnswers);
        for (int i = 0; i < quiz[inID].labelAnswers.Length; ++i)
        {
            if(shuffled[i] == correctAnswer)
            {
                quiz[inID].correctAnswer = i;
            }

            quiz[inID].labelAnswers[i].text = shuffled[i];

            //put a collider on this label so it can be touched
            EBookQuizAnswer answer = quiz[inID].labelAnswers[i].gameObject.AddComponent<EBookQuizAnswer>();
            answer.Setup(inID, i);
        }
    }

    /// <summary>
    /// The added component builds its own collider and touch handling, so no reference to it is
    /// kept.
    /// </summary>
    void SetupSubmitButton()
    {
        //Add touchable script with collider to Submit button on the chalk board
        EBookQuizSubmit submit = submitButtonGameObject.AddComponent<EBookQuizSubmit>();

    }

    /// <summary>
    /// Works the same way as SetupSubmitButton, but for the Retry button.
    /// </summary>
    void SetupRetryButton()
    {
        //Add touchable script with collider to Retry button on the chalk board
        EBookQuizRetry retry = retryButtonGameObject.AddComponent<EBookQuizRetry>();

    }

    /// <summary>
    /// Waits one frame at a time until EBookGAF.instance exists. If found bit 28 shows the prize
    /// was already claimed, it hides the prize; otherwise it makes the prize tappable.
    /// Clicked_Submit finds the prize component only in the second case.
    /// </summary>
    IEnumerator SetupPrize()
    {
        while(EBookGAF.instance == null)
        {
            yield return null;
        }
        if(EBookGAF.instance.GetFoundBit(28) == false)
        {
            //Add touchable script with collider to prize button on the chalk board
            EBookQuizPrize prize = prizeGameObject.AddComponent<EBookQuizPrize>();
        }
        else
        {
            //destroy Prize
            CoreSharedUtils.SetActive(prizeGameObject, false);
        }
    }

    /// <summary>
    /// Places one copy of the animator prefab under the quiz object's grandparent, at the quiz
    /// object's local position moved 1 unit along negative z. It then looks up the Correct,
    /// InCorrect and Highlight children by name for this question.
    /// </summary>
    void SpawnAnswerAnimators(int inID)
    {
        //setup answer animators
        GameObject answerAnimiators = (GameObject)SharedUtils.Instance(answerAnimatorsPrefab);
        answerAnimiators.transform.parent = quiz[inID].quizObject.transform.parent.parent;
        Vector3 aPos = quiz[inID].quizObject.transform.localPosition;
        aPos.z -= 1f;
        answerAnimiators.transform.localPosition = aPos;
        answerAnimiators.transform.localRotation = CoreSharedUtils.Identity;
        answerAnimiators.transform.localScale = CoreSharedUtils.One;

        quiz[inID].childCorrect = answerAnimiators.transform.FindChildByName("Correct");
        quiz[inID].childWrong = answerAnimiators.transform.FindChildByName("InCorrect");
        quiz[inID].childHighlight = answerAnimiators.transform.FindChildByName("Highlight");
    }

    /// <summary>
    /// Records the tap as this question's answer, replacing any earlier one, and moves the
    /// selection mark. Every child of childCorrect is hidden and then the child at the tapped
    /// position is shown, so childCorrect needs at least as many children as there are answer
    /// labels.
    /// </summary>
    public void Clicked_Answer(int inQuizIdx, int inIdx)
    {
        //check if correct
        _guessedCorrect[inQuizIdx] = quiz[inQuizIdx].correctAnswer == inIdx;

        //Set guessed so we know which ones havn't been guessed yet
        guessed[inQuizIdx] = true;

        //change the crown
        //deactivate all from the correct parent
        for(int i = 0; i < quiz[inQuizIdx].childCorrect.childCount; ++i)
        {
            Transform child = quiz[inQuizIdx].childCorrect.GetChild(i);
            child.SetActive(false);
        }

        Transform setChild = quiz[inQuizIdx].childCorrect.GetChild(inIdx);
        setChild.SetActive(true);

        //Play audio
        EBookAudio.PlayButtonselect();
    }

    /// <summary>
    /// Does nothing until every question has an answer. For each question it then shows the
    /// highlight at the correct position, shows the cross if the answer was wrong, and counts right
    /// answers. The buttons switch to Retry at the end whether or not the player passed.
    /// </summary>
    public void Clicked_Submit()
    {
        //check if all quizes were answered
        bool allAnswered = true;
        for(int i = 0; i < guessed.Length; ++i)
        {
            if (guessed[i] == false)
            {
                allAnswered = false;
                break;
            }
        }

        if(allAnswered == false)
        {
            return;
        }

        int numCorrect = 0;
        for (int i = 0; i < quiz.Length; ++i)
        {
            if (quiz[i] == null) continue;

            Transform child = quiz[i].childHighlight.GetChild(quiz[i].correctAnswer);
            child.SetActive(true);

            if (_guessedCorrect[i] == false)
            {
                //add the X over it
                Transform crossMark = quiz[i].childWrong.GetChild(0);
                crossMark.SetActive(true);
            }
            else
            {
                numCorrect++;
            }
        }

        //check if won
        float percentCorrect = (float)numCorrect / (float)quiz.Length;
        // Converts the score to a percentage: 3 right out of 4 gives 0.75, then 75. With no
        // questions the division is 0/0, which gives NaN and fails the threshold test.
        percentCorrect *= 100.0f;

        // Pass mark in percent from the balance chart, defaulting to 0, in which case every
        // submission with at least one question passes.
        float quizPassThreshold = MiniGameBalanceChartData.GetFloatWithDefID("27760", 0.0f);
        if(percentCorrect >= quizPassThreshold)
        {
            //activate prize only if we don't have it yet!
            EBookQuizPrize prize = prizeGameObject.GetComponent<EBookQuizPrize>();
            // The component exists only if SetupPrize found the prize unclaimed, so a claimed
            // prize is not reactivated.
            if (prize != null)
            {
                prize.ActivatePrize();
            }

            // On a pass, a star effect is spawned on each correct answer label in its local space,
            // turned 180 degrees about y, then detached so it stays put, and removed after 2
            // seconds.
            if(fxPrefab != null)
            {
                for(int i = 0; i < quiz.Length; ++i)
                {
                    //audio
                    EBookAudio.PlayEBStars();

                    Transform correctTransform = quiz[i].labelAnswers[quiz[i].correctAnswer].gameObject.transform;

                    GameObject fx = (GameObject)SharedUtils.Instance(fxPrefab);
                    fx.transform.parent = correctTransform;
                    fx.SetLayerRecursively(correctTransform.gameObject.layer);
                    fx.transform.localPosition = CoreSharedUtils.Zero;
                    fx.transform.localRotation = CoreSharedUtils.Identity;
                    fx.transform.localScale = CoreSharedUtils.One;
                    Vector3 newRot = fx.transform.localEulerAngles;
                    newRot.y += 180;
                    fx.transform.localEulerAngles = newRot;
                    fx.transform.parent = null;

                    MonoBehaviour.Destroy(fx, 2f);
                }
            }
        }
        else
        {
            //audio
            EBookAudio.PlayButtonselect();

            //we didn't win...
        }

        SetRetryActive();        
    }

    /// <summary>
    /// Returns the quiz to its unanswered state by hiding all three mark sets, re-enabling the
    /// answer colliders and clearing both answer arrays. The shuffled order and correctAnswer are
    /// kept, so the player retries the same layout.
    /// </summary>
    public void Clicked_Retry()
    {
        //activate submit button again
        CoreSharedUtils.SetActive(retryButtonGameObject, false);
        CoreSharedUtils.SetActive(submitButtonGameObject, true);

        //reset quiz object
        for(int i = 0; i < quiz.Length; ++i)
        {
            for(int j = 0; j < quiz[i].childHighlight.childCount; ++j)
            {
                Transform child = quiz[i].childHighlight.GetChild(j);
                child.SetActive(false);
            }

            for (int j = 0; j < quiz[i].childCorrect.childCount; ++j)
            {
                Transform child = quiz[i].childCorrect.GetChild(j);
                child.SetActive(false);
            }

            for (int j = 0; j < quiz[i].childWrong.childCount; ++j)
            {
                Transform child = quiz[i].childWrong.GetChild(j);
                child.SetActive(false);
            }

            for (int j = 0; j < quiz[i].labelAnswers.Length; ++j)
            {
                BoxCollider boxCol = quiz[i].labelAnswers[j].gameObject.GetComponent<BoxCollider>();
                if (boxCol != null)
                {
                    boxCol.enabled = true;
                }
            }
        }
        
        for (int i = 0; i < _guessedCorrect.Length; ++i)
        {
            _guessedCorrect[i] = false;
        }

        for (int i = 0; i < guessed.Length; ++i)
        {
            guessed[i] = false;
        }

        // Also sets the labels, which the two calls at the top do not touch.
        SetSubmitActive();
    }


    #region UTIL
    /// <summary>
    /// Each of these two methods keeps a button and its label in step and leaves only one of Submit
    /// or Retry visible.
    /// </summary>
    void SetSubmitActive()
    {
        CoreSharedUtils.SetActive(submitButtonGameObject, true);
        CoreSharedUtils.SetActive(labelSubmit.gameObject, true);

        CoreSharedUtils.SetActive(retryButtonGameObject, false);
        CoreSharedUtils.SetActive(labelRetry.gameObject, false);
    }

    void SetRetryActive()
    {
        CoreSharedUtils.SetActive(retryButtonGameObject, true);
        CoreSharedUtils.SetActive(labelRetry.gameObject, true);

        CoreSharedUtils.SetActive(submitButtonGameObject, false);
        CoreSharedUtils.SetActive(labelSubmit.gameObject, false);
    }

    /// <summary>
    /// Records the claim once in found bit 28 and hides the prize; SetupPrize reads the same bit to
    /// hide the prize on later starts.
    /// </summary>
    public void Clicked_Prize()
    {
        if (EBookGAF.instance.GetFoundBit(28) == false)
        {
            EBookGAF.instance.SetFoundBit(28);
        }
        else
        {
            //can play an audio here if we want
        }

        CoreSharedUtils.SetActive(prizeGameObject, false);
    }

    /// <summary>
    /// Builds a new list by repeatedly moving a random element out of the input, so the result is a
    /// random permutation and the input ends empty. Example: [A, B, C] with draws 1, 1, 0 gives [B,
    /// C, A].
    /// </summary>
    List<E> ShuffleList<E>(List<E> inputList)
    {
        List<E> randomList = new List<E>();

        System.Random r = new System.Random();
        int randomIndex = 0;
        while (inputList.Count > 0)
        {
            randomIndex = r.Next(0, inputList.Count); //Choose a random object in the list
            randomList.Add(inputList[randomIndex]); //add it to the new, random list
            inputList.RemoveAt(randomIndex); //remove to avoid duplicates
        }

        return randomList; //return the new random list
    }
    #endregion

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }
}

/// <summary>
/// Tappable prize with two child states; ActivatePrize hides child 0 and shows child 1. Taps count
/// only while child 1 is active, so the prize can be claimed only after a passing submit.
/// </summary>
public class EBookQuizPrize : EBookObject
{
    Transform _prize0;
    Transform _prize1;

    public override void MStart()
    {
        base.MStart();

        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        // A center of (75, -75) with size 150 gives a square spanning x 0 to 150 and y -150 to 0
        // from the object's origin.
        boxCollider.center = new Vector3(75f, -75f, 0f);
        boxCollider.size = new Vector3(150f, 150f, 0f);
        boxCollider.isTrigger = false;

        Touchable touchable = gameObject.AddComponent<Touchable>();
        touchable.colliderRef = boxCollider;
        touchable.isSelectable = false;
        touchable.requiresTapToSelect = false;
        touchable.isDraggable = false;
        touchable.isRotatable = false;
        touchable.isTappable = true;
        touchable.UsesTouchLayerID = "34329";
        touchable.timeBeforeDrag = 0f;
        touchable.customCamera = EBookCamera3D.instance.cachedCamera;

        _prize0 = gameObject.transform.GetChild(0);
        // The object needs at least two children; they are cached here for the state swaps.
        _prize1 = gameObject.transform.GetChild(1);
    }

    public void ActivatePrize()
    {
        _prize0.SetActive(false);
        _prize1.SetActive(true);
    }

    public void DisablePrize()
    {
        _prize0.SetActive(false);
        _prize1.SetActive(false);
    }

    public void TouchTap(Touchable inTouchable)
    {
        if(_prize1.gameObject.activeInHierarchy)
        {
            EBookQuizGame.instance.Clicked_Prize();
        }
        else
        {
            //can play an audio here if we want
        }
    }
}
/// <summary>
/// Tap handler for the Retry button, using the same collider settings as Submit.
/// </summary>
public class EBookQuizRetry : EBookObject
{
    public override void MStart()
    {
        base.MStart();

        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.center = EBookQuizGame.instance.submitColliderCenter;
        boxCollider.size = EBookQuizGame.instance.submitColliderSize;
        boxCollider.isTrigger = false;

        Touchable touchable = gameObject.AddComponent<Touchable>();
        touchable.colliderRef = boxCollider;
        touchable.isSelectable = false;
        touchable.requiresTapToSelect = false;
        touchable.isDraggable = false;
        touchable.isRotatable = false;
        touchable.isTappable = true;
        touchable.UsesTouchLayerID = "34329";
        touchable.timeBeforeDrag = 0f;
        touchable.customCamera = EBookCamera3D.instance.cachedCamera;
    }

    public void TouchTap(Touchable inTouchable)
    {
        EBookQuizGame.instance.Clicked_Retry();
    }
}
/// <summary>
/// Tap handler for the Submit button, with its collider taken from the game's submit settings.
/// </summary>
public class EBookQuizSubmit : EBookObject
{
    public override void MStart()
    {
        base.MStart();

        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.center = EBookQuizGame.instance.submitColliderCenter;
        boxCollider.size = EBookQuizGame.instance.submitColliderSize;
        boxCollider.isTrigger = false;

        Touchable touchable = gameObject.AddComponent<Touchable>();
        touchable.colliderRef = boxCollider;
        touchable.isSelectable = false;
        touchable.requiresTapToSelect = false;
        touchable.isDraggable = false;
        touchable.isRotatable = false;
        touchable.isTappable = true;
        touchable.UsesTouchLayerID = "34329";
        touchable.timeBeforeDrag = 0f;
        touchable.customCamera = EBookCamera3D.instance.cachedCamera;
    }

    public void TouchTap(Touchable inTouchable)
    {
        EBookQuizGame.instance.Clicked_Submit();
    }
}
