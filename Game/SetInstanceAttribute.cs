/*
 * Empty PropertyAttribute marker for fields, carrying no data.
 */
using UnityEngine;

public class SetInstanceAttribute : PropertyAttribute
{

}
