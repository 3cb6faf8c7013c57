/*
 * Fades renderers to partial transparency while the camera's character-controller target touches
 * their triggers or, with detectCameraInBound, while the camera sits inside this object's box
 * collider. MStart gathers the renderers under gameObjectToFade, or under this object when it is
 * unset, adds a trigger BoxCollider to each and records every material's shader. FadeOut lowers
 * the target alpha and arms a timer. MUpdate counts the timer down, restores the target, eases
 * alpha toward it and swaps shaders when alpha crosses 0.95.
 */
using UnityEngine;
using System.Collections.Generic;

public class InteractiveFadingObject : Interactive
{
    public Shader fadingShader;

    private float _stayTimeStep = 0;
    /// <summary>
    /// One entry per material, renderer by renderer in _renderers order; the restore pass walks the
    /// same order with a running index, so the two must stay in step.
    /// </summary>
    private List<Shader> _initialShaders = new List<Shader>();
    private List<Renderer> _renderers = new List<Renderer>();
    /// <summary>
    /// Seconds until the target alpha returns to _alphaMax; it starts at 1, so the first second
    /// ends by setting a target that is already full.
    /// </summary>
    private float _timeBeforeFadeIn = 1f;

    private float _alpha = 1f;
    private float _desiredAlpha = 1f;
    private float _alphaMin = 0.2f;
    private float _alphaMax = 1f;
    /// <summary>
    /// Shaders are swapped only when these two differ, so the swap happens once per crossing rather
    /// than every frame.
    /// </summary>
    private bool _desiredObjectFaded = false;
    private bool _currentObjectFaded = false;

    private BoxCollider _boxCollider;

    public GameObject gameObjectToFade;
    public bool detectCameraInBound = false;

    public override void MAwake()
    {
        base.MAwake();
        gameObject.transform.SetLayer(GetLayer.FadingObject());
    }

    public override void MStart()
    {
        base.MStart();

        if (gameObjectToFade != null)
        {
            _renderers = gameObjectToFade.transform.GetAllComponentsOfType<Renderer>();
            foreach (Renderer r in _renderers)
            {
                BoxCollider collider = r.gameObject.AddComponent<BoxCollider>();
                collider.isTrigger = true;

                // Reading r.materials gives the renderer its own material instances, so the shader
                // and color edits below leave shared materials alone.
                for (int i = 0; i < r.materials.Length; i++)
                {
                    _initialShaders.Add(r.materials[i].shader);
                }
            }
        }
        else
        {
            //Get all children renderers
            _renderers = transform.GetAllComponentsOfType<Renderer>();
            foreach (Renderer r in _renderers)
            {
                BoxCollider collider = r.gameObject.AddComponent<BoxCollider>();
                collider.isTrigger = true;

                for (int i = 0; i < r.materials.Length; i++)
                {
                    _initialShaders.Add(r.materials[i].shader);
                }
            }
        }
        _boxCollider = gameObject.GetComponent<BoxCollider>();
    }

    /// <summary>
    /// Each call restarts the half-second wait, so calls on every frame keep the object faded, and
    /// fade-in begins 0.5 s after the last one.
    /// </summary>
    public void FadeOut()
    {
        //Decide of target alpha
        _desiredAlpha = _alphaMin;
        _timeBeforeFadeIn = 0.5f;
    }


    // Update is called once per frame
    public override void MUpdate()
    {
        base.MUpdate();

        if (_timeBeforeFadeIn > 0)
        {
            _timeBeforeFadeIn -= Time.deltaTime;

            if (_timeBeforeFadeIn <= 0)
            {
                //Decide of target alpha
                _desiredAlpha = _alphaMax;
            }
        }

        if (detectCameraInBound)
        {
            if((_boxCollider != null) && (PlayerCamera.instance != null) && (PlayerCamera.instance.CachedCamera != null))
            {
                bool isInBound = _boxCollider.bounds.Contains(PlayerCamera.instance.CachedCamera.transform.position);
                if (isInBound)
                {
                    FadeOut();
                }
            }
        }
        
        // Moves 4 alpha units per second: from 1 to 0.2 takes 0.2 s, about 0.067 per frame at 60
        // fps.
        _alpha = Mathf.MoveTowards(_alpha, _desiredAlpha, Time.deltaTime * 4);
        // Fading swaps in fadingShader as soon as alpha dips below 0.95, and alpha must climb back
        // to 0.95 before the recorded shaders return.
        _desiredObjectFaded = (_alpha < 0.95f);

        if (_currentObjectFaded != _desiredObjectFaded)
        {
            if (_desiredObjectFaded)
            {
                foreach (Renderer r in _renderers)
                {
                    for (int i = 0; i < r.materials.Length; i++)
                    {
                        r.materials[i].shader = fadingShader;
                    }
                }
            }
            else
            {
                // Counts materials across all renderers in their recorded order; materials beyond
                // the recorded count keep their current shader.
                int shaderIndex = 0;
                foreach (Renderer r in _renderers)
                {
                    for (int i = 0; i < r.materials.Length; i++)
                    {
                        if (shaderIndex < _initialShaders.Count)
                        {
                            r.materials[i].shader = _initialShaders[shaderIndex];
                        }
                        shaderIndex++;
                    }
                }
            }

            _currentObjectFaded = _desiredObjectFaded;
        }

        if (_currentObjectFaded)
        {
            foreach (Renderer r in _renderers)
            {
                for (int i = 0; i < r.materials.Length; i++)
                {
                    Color c = r.materials[i].color;
                    c.a = _alpha;
                    r.materials[i].color = c;
                }
            }
        }
    }

    void OnTriggerEnter(Collider inCollider)
    {
        if (inCollider.gameObject.transform == PlayerCamera.instance.TargetPlayerCamPosCharacterController.transform)
        {            
            FadeOut();
        }
    }

    void OnTriggerStay(Collider inCollider)
    {
        if (inCollider.gameObject.transform == PlayerCamera.instance.TargetPlayerCamPosCharacterController.transform)
        {
            // At most one fade-out per distinct Time.time value, however many of the camera's stay
            // callbacks arrive.
            if (Time.time <= _stayTimeStep) return;
            _stayTimeStep = Time.time;
            FadeOut();
        }
    }

    void OnDrawGizmos()
    {
        Color color = Color.yellow;
        color.a = 0.25f;
        Gizmos.color = color;
        List<Renderer> list = base.gameObject.transform.GetAllComponentsOfType<Renderer>();
        for (int i = 0; i < list.Count; i++)
        {
            Renderer rend = list[i];
            Gizmos.DrawCube(rend.bounds.center, rend.bounds.size);
        }
    }

}
