/*
 * An Interactive subtype that adds no fields or behaviour to its base.
 */
using UnityEngine;

public class InteractiveWaterSlide : Interactive
{

}
