/*
 * Internal enumeration of five named conditions, visible only inside this assembly.
 */
namespace LitJson
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
