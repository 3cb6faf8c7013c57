// Stand-in for the game engine's ParticleSystem (not the engine): particles are counted and aged in game time; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Settings live in private fields that the Main, Emission and Shape module structs read and
    /// write through a back reference. Update ages particles by deltaTime times simulationSpeed,
    /// moves them under gravity alone, and emits them by rate and bursts; shape settings and random
    /// seeds never affect a particle.
    /// </summary>
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, Edge = 12 }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    [Serializable]
    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; set; }
    }

    public static class ParticlePhysicsExtensions
    {
        // No collisions are simulated.
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents) { collisionEvents.Clear(); return 0; }
    }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public float constant { get => constantMax; set { constantMin = constantMax = value; } }
            /// <summary>
            /// Time is ignored. TwoConstants gives the midpoint (min 2 and max 6 give 4), and every
            /// other mode gives constantMax. Every particle and burst therefore gets the same
            /// value, where the engine picks a random value between the two constants for each
            /// particle.
            /// </summary>
            public float Evaluate(float time) => mode == ParticleSystemCurveMode.TwoConstants ? (constantMin + constantMax) * 0.5f : constantMax;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
            public MinMaxGradient(Color color) { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
            public Color color { get => colorMax; set { colorMin = colorMax = value; } }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        [Serializable]
        public struct Burst
        {
            public float time;
            public MinMaxCurve count;
            public int cycleCount;
            public float repeatInterval;
            public Burst(float time, short count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; }
            public Burst(float time, short minCount, short maxCount) { this.time = time; count = new MinMaxCurve(minCount, maxCount); cycleCount = 1; repeatInterval = 0.01f; }
            public Burst(float time, MinMaxCurve count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; }
            public short minCount { get => (short)count.constantMin; set => count = new MinMaxCurve(value, count.constantMax); }
            public short maxCount { get => (short)count.constantMax; set => count = new MinMaxCurve(count.constantMin, value); }
        }

        [Serializable]
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
            public uint randomSeed { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
            public MinMaxCurve startDelay { get => ps.startDelay; set => ps.startDelay = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value; }
            public MinMaxCurve startRotation { get => ps.startRotation; set => ps.startRotation = value; }
            public MinMaxCurve gravityModifier { get => ps.gravityModifier; set => ps.gravityModifier = value; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
            public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => ps.simulationSpace; set => ps.simulationSpace = value; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
            public int burstCount => ps.bursts.Length;
            public int GetBursts(Burst[] bursts) { int n = Math.Min(bursts.Length, ps.bursts.Length); Array.Copy(ps.bursts, bursts, n); return n; }
            public void SetBursts(Burst[] bursts) => SetBursts(bursts, bursts.Length);
            public void SetBursts(Burst[] bursts, int size) { ps.bursts = new Burst[size]; Array.Copy(bursts, ps.bursts, size); }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.shapeEnabled; set => ps.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => ps.shapeType; set => ps.shapeType = value; }
            public Mesh mesh { get => ps.shapeMesh; set => ps.shapeMesh = value; }
            public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; }
            public float angle { get => ps.shapeAngle; set => ps.shapeAngle = value; }
        }

        // settings (fields so that copies carry them)
        float duration = 5f, simulationSpeed = 1f, shapeRadius = 1f, shapeAngle = 25f;
        bool loop = true, playOnAwake = true, emissionEnabled = true, shapeEnabled = true;
        MinMaxCurve startDelay = 0f, startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation = 0f, gravityModifier = 0f, rateOverTime = 10f;
        MinMaxGradient startColor = Color.white;
        ParticleSystemSimulationSpace simulationSpace;
        int maxParticles = 1000;
        Burst[] bursts = new Burst[0];
        ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
        Mesh shapeMesh;

        // state
        List<Particle> particles = new List<Particle>();
        bool playing, paused, emitting;
        float playTime, emitCarry;
        int burstsDone, burstCycle;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public bool isStopped => !playing && !paused;
        public int particleCount => particles.Count;
        public float time { get => loop && duration > 0f ? playTime % duration : Mathf.Min(playTime, duration); set => playTime = value; }
        public uint randomSeed { get; set; }

        void OnEnable() { if (playOnAwake) Play(false); }
        void OnDisable() { playing = paused = false; particles.Clear(); }
        void Update() { if (!paused && (playing || particles.Count > 0)) Advance(Time.deltaTime * simulationSpeed); }

        IEnumerable<ParticleSystem> Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var p in Family(withChildren))
            {
                if (p.paused) { p.paused = false; continue; }
                if (p.playing) continue;
                p.playing = true; p.emitting = true; p.playTime = 0f; p.emitCarry = 0f; p.burstsDone = 0; p.burstCycle = 0;
            }
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var p in Family(withChildren)) if (p.playing) p.paused = true; }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var p in Family(withChildren))
            {
                p.playing = p.paused = p.emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.particles.Clear();
            }
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var p in Family(withChildren)) p.particles.Clear(); }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) { foreach (var p in Family(withChildren)) if (p.playing || p.particles.Count > 0) return true; return false; }
        public void Simulate(float t) => Simulate(t, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true);
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
        /// <summary>
        /// fixedTimeStep is ignored here, and the whole span t is advanced in one Advance call,
        /// where the engine steps in fixed increments when it is true.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (var p in Family(withChildren))
            {
                if (restart) { p.particles.Clear(); p.playTime = 0f; p.emitCarry = 0f; p.burstsDone = 0; p.burstCycle = 0; p.emitting = true; }
                p.playing = true; p.paused = true;
                p.Advance(t);
            }
        }

        public void Emit(int count) { for (int i = 0; i < count; i++) Spawn(); }
        public int GetParticles(Particle[] result)
        {
            int n = Math.Min(result.Length, particles.Count);
            particles.CopyTo(0, result, 0, n);
            return n;
        }
        public void SetParticles(Particle[] source, int size)
        {
            particles.Clear();
            for (int i = 0; i < size && i < source.Length; i++) if (source[i].remainingLifetime > 0f) particles.Add(source[i]);
        }
        public void SetParticles(Particle[] source) => SetParticles(source, source.Length);

        /// <summary>
        /// Unlike the engine, the shape module is not used. Each particle starts at the transform's
        /// position in World space, or at the local origin otherwise, and heads along forward at
        /// startSpeed.
        /// </summary>
        bool Spawn()
        {
            if (particles.Count >= maxParticles) return false;
            float life = startLifetime.Evaluate(playTime);
            Vector3 origin = simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
            Vector3 dir = simulationSpace == ParticleSystemSimulationSpace.World ? transform.forward : Vector3.forward;
            particles.Add(new Particle
            {
                position = origin, velocity = dir * startSpeed.Evaluate(playTime), startLifetime = life, remainingLifetime = life,
                startSize = startSize.Evaluate(playTime), startColor = startColor.color, rotation = startRotation.Evaluate(playTime),
            });
            return true;
        }

        void Advance(float dt)
        {
            Vector3 gravity = Physics.gravity * gravityModifier.constant;
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle q = particles[i];
                q.remainingLifetime -= dt;
                if (q.remainingLifetime <= 0f) { particles.RemoveAt(i); continue; }
                q.velocity += gravity * dt;
                q.position += q.velocity * dt;
                particles[i] = q;
            }
            if (!playing) return;
            float delay = startDelay.constant;
            float before = playTime;
            playTime += dt;
            if (emitting && emissionEnabled)
            {
                float from = Mathf.Max(before, delay), to = playTime;
                if (!loop) to = Mathf.Min(to, delay + duration);
                if (to > from)
                {
                    emitCarry += rateOverTime.constant * (to - from);
                    int n = (int)emitCarry; emitCarry -= n;
                    Emit(n);
                }
                if (playTime >= delay)
                {
                    // Unlike the engine, cycleCount and repeatInterval are never read, so each
                    // burst fires at most once per loop cycle. Its count goes through Evaluate, so
                    // a min/max pair emits the midpoint.
                    int cycle = loop && duration > 0f ? (int)((playTime - delay) / duration) : 0;
                    if (cycle != burstCycle) { burstCycle = cycle; burstsDone = 0; }
                    float cycleTime = playTime - delay - cycle * duration;
                    while (burstsDone < bursts.Length && bursts[burstsDone].time <= cycleTime) { Emit((int)bursts[burstsDone].count.Evaluate(0f)); burstsDone++; }
                }
            }
            if (!loop && playTime >= delay + duration)
            {
                emitting = false;
                if (particles.Count == 0) { playing = false; playTime = delay + duration; }
            }
        }

    }
}
