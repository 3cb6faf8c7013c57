/*
 * Serializable grouping of a button, its label and the root object that shows or hides them
 * together.
 */
using System;
using UnityEngine;

namespace MiniGames.UI
{
    [Serializable]
    public class MGUIButtonLabelPair
    {
        public GameObject root;
        public UILabel label;
        public UIButton button;
        
        /// <summary>
        /// Does nothing when no root is assigned.
        /// </summary>
        public void SetActive(bool value)
        {
            if (root)
                root.SetActive(value);
        }
    }
}
