/*
 * Per-level settings edited in the Inspector: where the camera goes and where customers appear
 * when the level starts, the level's scene object, and its ordered list of stages selected by
 * zero-based stage number.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Cookoff
{
    [System.Serializable]
    public class CookoffLevelData
    {
        [SerializeField] private Vector3 _cameraPosition;
        [SerializeField] private Vector3 _customerSpawnPosition;
        [SerializeField] private GameObject _levelObject;
        [SerializeField] private List<CookoffStageData> _stageConfigurations = new List<CookoffStageData>();

        public Vector3 CameraPosition => _cameraPosition;
        public Vector3 CustomerSpawnPosition => _customerSpawnPosition;
        public GameObject LevelObject => _levelObject;
        public List<CookoffStageData> StageConfigurations => _stageConfigurations;
    }
}
