using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Utils
{
	public static class ObjectSerializationExtension
	{
		/// <summary>
		/// Serializes an object to a byte array
		/// </summary>
		/// <param name="obj">The object requiring serialization</param>
		/// <returns>The serialized byte array</returns>
		public static byte[] SerializeToByteArray (this object obj)
		{
			// A null input gives null instead of a formatter exception.
			if (obj == null) {
				return null;
			}
			var bf = new BinaryFormatter ();
			using (var ms = new MemoryStream ()) {
				bf.Serialize (ms, obj);
				return ms.ToArray ();
			}
		}

		/// <summary>
		/// Deserializes a byte array to an class format.
		/// </summary>
		/// <param name="byteArray">The byte array to deserialize</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <returns>The deserialized class instance</returns>
		public static T Deserialize<T> (this byte[] byteArray) where T : class
		{
			if (byteArray == null) {
				return null;
			}
			using (var memStream = new MemoryStream ()) {
				var binForm = new BinaryFormatter ();
				// Only types accepted by AllowedTypesBinder may appear in the stream. Any other
				// type throws SerializationException before an object is built.
				binForm.Binder = new AllowedTypesBinder ();
				memStream.Write (byteArray, 0, byteArray.Length);
				memStream.Seek (0, SeekOrigin.Begin);
				// Throws InvalidCastException when the stored object is not a T.
				var obj = (T)binForm.Deserialize (memStream);
				return obj;
			}
		}

		/// <summary>
		/// Only lets types of this program, primitives, strings, arrays and lists of them be deserialized.
		/// </summary>
		private sealed class AllowedTypesBinder : SerializationBinder
		{
			public override Type BindToType (string assemblyName, string typeName)
			{
				Type type = Type.GetType (typeName + ", " + assemblyName);
				if (type == null || !IsAllowed (type)) {
					throw new SerializationException ("Type not allowed: " + typeName);
				}
				return type;
			}

			/// <summary>
			/// Array elements and List&lt;&gt; arguments are checked recursively. Other generic
			/// types pass only if defined in this assembly.
			/// </summary>
			private static bool IsAllowed (Type type)
			{
				if (type.IsArray) {
					return IsAllowed (type.GetElementType ());
				}
				if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal)) {
					return true;
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof(List<>)) {
					return IsAllowed (type.GetGenericArguments () [0]);
				}
				// Allows every type in this assembly, including the serializable wrappers such as
				// SerializableVector4.
				return type.Assembly == typeof(ObjectSerializationExtension).Assembly;
			}
		}
	}
}
