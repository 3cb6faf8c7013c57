using UnityEngine;

namespace MiniGames.PVPCheckers
{
    /// <summary>
    /// Game board cell class object. This is how we keep track of what is in each square on the checker board.
    /// </summary>
    public class GameBoardCell : MonoBehaviour
    {
        internal CheckerPiece coin { get; set; }
        internal GridPos gridPos { get; set; }

        internal GameObject highlight { get; set; }
        /// <summary>
        /// Prefab copied once per cell and parented to it at the cell's origin.
        /// </summary>
        public GameObject highlightPrefab;

        // Use this for initialization
        void Start()
        {
            // The highlight exists only after Start, so MoveMaker must not run before every cell
            // has started.
            this.highlight = Instantiate(this.highlightPrefab);
            this.highlight.transform.SetParent(this.transform);
            this.highlight.transform.localPosition = Vector3.zero;
            this.highlight.SetActive(false);
        }
    }
}
