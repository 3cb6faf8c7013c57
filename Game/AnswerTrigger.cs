/*
 * Each frame, checks which side of x = 0 the local avatar stands on. It shows the matching set of
 * objects, hides the other set and records the answer on the game manager.
 */
using UnityEngine;

public class AnswerTrigger : MonoBehaviour
{
    public GameObject[] trueObjects;
    public GameObject[] falseObjects;
    public MiniGames.BestGuess.BestGuessGameManager _game;

    /// <summary>
    /// 0 until the avatar first exists, 1 for negative x, 2 for zero or positive x; the guards
    /// below make the toggling run only on a side change.
    /// </summary>
    public int _state;

    void Update()
    {
        if (Avatar_Local.instance == null)
            return;

        if (Avatar_Local.instance.transform.position.x < 0)
        {
            if (_state != 1)
            {
                foreach (GameObject g in trueObjects)
                    g.SetActive(true);

                foreach (GameObject g in falseObjects)
                    g.SetActive(false);

                _state = 1;
                _game._playerAnsweredTrue = true;
            }
        }
        else if (_state != 2)
        {
            foreach (GameObject g in trueObjects)
                g.SetActive(false);

            foreach (GameObject g in falseObjects)
                g.SetActive(true);

            _state = 2;
            _game._playerAnsweredTrue = false;
        }
    }
}
