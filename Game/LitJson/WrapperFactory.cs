/*
 * Parameterless delegate type that returns a new or existing IJsonWrapper.
 */
namespace LitJson
{
    public delegate IJsonWrapper WrapperFactory();
}
