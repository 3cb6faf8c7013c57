/*
 * Lets the player tap bat particles to pop them for gems. Bats stay hidden until the player comes
 * within activateDistance along x. After that, each mouse press ray-casts against every old-enough
 * particle of each bat system and pops the first one within touchRadius. A pop kills the particle,
 * lowers that system's particle cap by one, emits gems and a pop effect at the bat and plays a
 * sound. OnEnable resets the caps and hidden state so a re-enabled popper starts fresh.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
public class BatPopper : MonoBehaviour
{
    public ParticleSystem[] batParticleSystems;
    public GemEmitter gemEmiiter;

    public float minParticleLifetime;

    public GemEmitter gemEmitter;

    
    private PhantomRunGameManager _game;
    

    public float touchRadius = 1.5f; // radius around a particle to accept the touch

    /// <summary>
    /// Applied to every bat system's cap on each enable, and each pop then lowers that cap.
    /// </summary>
    public int maxParticles = 1; // max number of particles to start with

    public float activateDistance = 30f; // how far the player is from the particle's start position before they start appearing

    public ParticleSystem batPopFX;

    [Space(10)]
    public ParticleSystem batFX;

    private Camera          _gameCamera;
    private bool            _activated;

    /// <summary>
    /// Gems per pop: 1 unless the balance chart entry is found in Start.
    /// </summary>
    private int gemReward = 1;

    #region MonoBehaviours
    private void OnEnable()
    {
        SetMaxParticles();
        // A negative activateDistance shows the bats at once without waiting for the player.
        if(activateDistance < 0)
        {
            _activated = true;
            batFX.gameObject.SetActive(true);
        }
        else
        {
            _activated = false; //set to false instead of activateDistance >= 0, for OnEnable resets
            batFX.gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        _game = MiniGameBase<PhantomRunGameManager, PhantomRunData>.instance;
        if(_game && _game.gameCamera)
            _gameCamera = _game.gameCamera.GetComponent<Camera>();

        MiniGameBalanceDef superGemRewardDef = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("20419", true);
        if (superGemRewardDef != null)
            gemReward = superGemRewardDef.Int;

        if(batPopFX)
            batPopFX.Stop();
    }

    private void Update()
    {
        // Not taking control? Don't update!
        if (!_game.input.enabled || _game.IsPaused())
            return;

        if (!_activated)
        {
            //Activate particle system if player is within range
            float batX = transform.position.x;
            float playerX = _game.gameMover.transform.position.x;
            float distance = (batX - playerX);
            // Only bats still ahead of the player appear. With activateDistance 30, a bat at x =
            // 100 activates once the player passes x = 70. Taps are checked from the following
            // frame.
            if (batX > playerX && distance <= activateDistance)
            {
                batFX.gameObject.SetActive(true);
                _activated = true;
            }
            return;
        }
           

        bool mousePressed = false;
        if (Input.GetMouseButtonDown(0))
        {
            mousePressed = true;
        }

        if (mousePressed && batParticleSystems != null && _game != null)
        {
            for (int a = 0; a < batParticleSystems.Length; a++)
            {
                ParticleSystem ps = batParticleSystems[a];

                bool popped = false;

                // Particles are copied out, edited and written back, since a particle system gives
                // no direct handle to a single particle.
                ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
                int particleCount = ps.GetParticles(particles);

                for (int i = 0; i < particleCount; i++)
                {
                    // Age is startLifetime minus remainingLifetime, so bats younger than
                    // minParticleLifetime cannot be popped.
                    if((particles[i].startLifetime - particles[i].remainingLifetime) > minParticleLifetime)
                    {
                        Vector3 worldPos = particles[i].position;
                        // Local-space particle positions are converted to world space before the
                        // hit test.
                        if (ps.main.simulationSpace == ParticleSystemSimulationSpace.Local)
                        {
                            worldPos = ps.gameObject.transform.TransformPoint(particles[i].position);
                        }

                        // The tap is projected onto a plane facing the z axis at the bat's depth,
                        // so touchRadius is measured in world units at that depth.
                        Plane plane = new Plane(Vector3.forward, worldPos);

                        Ray ray = _gameCamera.ScreenPointToRay(Input.mousePosition);
                        float distance;
                        if (plane.Raycast(ray, out distance))
                        {
                            Vector3 hitPos = ray.GetPoint(distance);

                            if (Vector3.Distance(hitPos, worldPos) <= touchRadius)
                            {
                                popped = true;
                            }
                        }

                        if (popped)
                        {
                            // A negative remaining lifetime makes the system remove the particle
                            // on its next update.
                            particles[i].remainingLifetime = -1f;
                            ps.SetParticles(particles, particleCount);
                            ParticleSystem.MainModule main = ps.main;
                            // Lowering the cap by one stops the system from refilling the popped
                            // bat's slot. With maxParticles 1, the system then holds none.
                            main.maxParticles -= 1;

                            gemEmitter.transform.position = worldPos;
                            gemEmitter.StartEmitter(gemReward, 0, 0, true);


                            if (batPopFX)
                            {
                                batPopFX.gameObject.transform.position = worldPos;
                                batPopFX.Emit(10);
                            }
                            PhantomRunAudio.PlayBatPop();
                            // At most one bat pops per press: this ends the particle loop, and the
                            // check below ends the system loop.
                            break;
                        }
                    }
                }
                if (popped)
                {
                    break;
                }
            }
        }
    }
    #endregion

    private void SetMaxParticles()
    {
        if (batParticleSystems != null)
        {
            for (int a = 0; a < batParticleSystems.Length; a++)
            {
                ParticleSystem.MainModule main = batParticleSystems[a].main;
                // MainModule is a struct that refers back to the system, so assigning through the
                // local copy still changes the system.
                main.maxParticles = maxParticles;
            }
        }        
    }
}
}
