/*
 * Delegate type mapping one input object to a returned object.
 */
namespace LitJson
{
    public delegate object ImporterFunc(object input);
}
