/*
 * Animates a conveyor belt. Each frame the running speed eases toward the target speed and the
 * belt texture scrolls in step with it. Each physics step moves the rigidbody back by one step's
 * motion and then calls MovePosition forward by the same amount, so the body ends where it started
 * but physics treats it as moving, which carries touching bodies along.
 */
using UnityEngine;

namespace MiniGames.Sorting
{
    public class ConveyorBelt : MonoBehaviour
    {
        public float conveyorSpeed;
        
        public Renderer conveyorRenderer;
        public int conveyorRendererMatIndex;
        public float uvScrollSpeedMultiplier;
        
        
        private Rigidbody _rigidbody;
        private Material _conveyorMaterial;
        private float _actualSpeed;
        private Vector2 _texOffset;
        

        private void Start()
        {
            _actualSpeed = 0;
            _rigidbody = GetComponent<Rigidbody>();
            // The material index is bounds-checked; with no renderer or a bad index the belt still
            // moves objects but its texture does not scroll.
            if (conveyorRenderer && conveyorRendererMatIndex < conveyorRenderer.materials.Length)
            {
                _conveyorMaterial = conveyorRenderer.materials[conveyorRendererMatIndex];
                if (_conveyorMaterial)
                {
                    _texOffset = _conveyorMaterial.GetTextureOffset("_MainTex");
                }
            }
        }

        private void FixedUpdate()
        {
            if (_rigidbody)
            {
                Vector3 motion = transform.forward * (_actualSpeed * Time.fixedDeltaTime);
                _rigidbody.position = _rigidbody.position - motion;
                _rigidbody.MovePosition(_rigidbody.position + motion);
            }
        }

        private void Update()
        {
            // Speed changes by at most 6 units per second, so going from 0 to a target of 3 takes
            // 0.5 seconds.
            _actualSpeed = Mathf.MoveTowards(_actualSpeed, conveyorSpeed, Time.deltaTime * 6f);

            if (_conveyorMaterial)
            {
                _texOffset.y += (_actualSpeed * uvScrollSpeedMultiplier) * Time.deltaTime;
                _conveyorMaterial.SetTextureOffset("_MainTex", _texOffset);
            }
        }
    }
}
