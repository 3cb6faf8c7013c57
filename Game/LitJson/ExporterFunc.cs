/*
 * Delegate type taking an object and a JsonWriter, returning nothing.
 */
namespace LitJson
{
    public delegate void ExporterFunc(object obj, JsonWriter writer);
}
