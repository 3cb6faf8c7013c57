/*
 * A PropertyAttribute with no members, so a property drawer can be bound to the fields it tags.
 */
using UnityEngine;

public class UIWindowIdAttribute : PropertyAttribute
{
}
