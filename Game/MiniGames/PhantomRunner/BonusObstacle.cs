/*
 * A checkpoint balloon that starts an audio chant as the player nears it. When the player enters,
 * it emits the checkpoint gem reward, flies the balloons away and tells the game the checkpoint is
 * reached.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
public class BonusObstacle : MonoBehaviour
{
    public GemEmitter       gemEmitter;
    public Animation        ballonAnimation;
    public AnimationClip    flyAnim;
    public float            goChantDuration = 2.3f;
 

    private PhantomRunGameManager   _game;

    private bool                    _checkpointReached;
    private float                   _lastPlayerPosX;

    #region MonoBehaviours
    private void OnEnable()
    {
        if (ballonAnimation)
        {
            ballonAnimation.Play();
        }
        
        // Start runs after the first OnEnable, so _game is set here only on later enables, and the
        // first enable leaves the last position at 0.
        if (_game)
        {
            _lastPlayerPosX = _game.player.gameObject.transform.position.x;
        }
        _checkpointReached = false;
    }

    private void Start()
    {
        _game = MiniGameBase<PhantomRunGameManager, PhantomRunData>.instance;
    }

    private void Update()
    {
        if(_game != null && !_checkpointReached)
        {
            float curPlayerPosX = _game.player.gameObject.transform.position.x;
            // The chant starts at the distance the player covers during it: with goChantDuration
            // 2.3 and speed 10, that is 23 units before the obstacle. Comparing the last and
            // current x fires it once, on the frame the player crosses that point.
            float soundDistance = goChantDuration * _game.gameMover.speed;
            float goChantPlayDistance = this.transform.position.x - soundDistance;
            if (_lastPlayerPosX < goChantPlayDistance && curPlayerPosX >= goChantPlayDistance)
            {
                PhantomRunAudio.StopCheckpointGoLoop();
                PhantomRunAudio.StartCheckpointGoLoop(this.transform.position);
            }
            _lastPlayerPosX = curPlayerPosX;

            if (_game.player.health <= 0)
            {
                PhantomRunAudio.StopCheckpointGoLoop();
            }
        }
    }
    #endregion

    public void OnPlayerEnter()
    {
        int reward = _game.GetCheckpointReward();
        gemEmitter.emitCount = reward;
        // Caps the interval at 0.1 s per gem so the reward fits in about 1.5 seconds: a reward of
        // 30 gives 0.05 s and a reward of 5 gives 0.1 s.
        gemEmitter.emitTime = Mathf.Min(0.1f, (1.5f / reward));
        gemEmitter.StartEmitter();

        if(ballonAnimation)
        {
            ballonAnimation.CrossFade(flyAnim.name, 0.25f);
        }

        PhantomRunAudio.PlayCheckpointBalloons();
        PhantomRunAudio.StopCheckpointGoLoop();
        _game.player.PlayCheckpointFX();

        // Stops Update's chant checks for the rest of this enable.
        _checkpointReached = true;

        _game.OnCheckpointReached();
    }
}
}
