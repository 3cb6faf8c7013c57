// Stand-in for JsonData.Contains(string key) of the LitJson build the program was written against;
// the NuGet LitJson package offers the same test as ContainsKey.
namespace LitJson
{
    public static class JsonDataContains
    {
        /// <summary>True when data is a JSON object that has a property named key.</summary>
        public static bool Contains(this JsonData data, string key)
        {
            return data != null && data.IsObject && data.ContainsKey(key);
        }
    }
}
