/*
 * Serializable FourGem data with no fields of its own; everything it holds comes from
 * MiniGameData.
 */
namespace MiniGames.FourGem {
using System;
using UnityEngine;

[Serializable]
public class FourGemData : MiniGameData
{
}
}
