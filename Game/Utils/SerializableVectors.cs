using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Text;
using UnityEngine.XR.iOS;

namespace Utils
{
	/// <summary>
	/// Serializable Vector4.
	/// </summary>
	[System.Serializable]
	public class SerializableVector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public SerializableVector4 (float rX, float rY, float rZ, float rW)
		{
			x = rX;
			y = rY;
			z = rZ;
			w = rW;
		}

		public override string ToString ()
		{
			return String.Format ("[{0}, {1}, {2}, {3}]", x, y, z, w);
		}

		/// <summary>
		/// Vector4 casting operator.
		/// </summary>
		/// <param name="rValue"></param>
		/// <returns></returns>
		public static implicit operator Vector4(SerializableVector4 rValue)
		{
			// A null wrapper throws NullReferenceException here.
			return new Vector4(rValue.x, rValue.y, rValue.z, rValue.w);
		}

		/// <summary>
		/// Vector4 casting operator.
		/// </summary>
		/// <param name="rValue"></param>
		/// <returns></returns>
		public static implicit operator SerializableVector4(Vector4 rValue)
		{
			return new SerializableVector4(rValue.x, rValue.y, rValue.z, rValue.w);
		}
	}

	/// <summary>
	/// Serializable UnityARMatrix4x4.
	/// </summary>
	[System.Serializable]
	public class serializableUnityARMatrix4x4
	{
		// 
		// Summary:
		//     ///
		//     First column of the 4x4 homogeneous transformation matrix.
		//     ///
		public SerializableVector4 column0;
		//
		// Summary:
		//     ///
		//     Second column of the 4x4 homogeneous transformation matrix. ///
		public SerializableVector4 column1;
		//
		// Summary:
		//     ///
		//     Third column of the 4x4 homogeneous transformation matrix.
		//     ///
		public SerializableVector4 column2;
		//
		// Summary:
		//     ///
		//     Fourth column of the 4x4 homogeneous transformation matrix.
		//     ///
		public SerializableVector4 column3;

		public serializableUnityARMatrix4x4 (SerializableVector4 v0, SerializableVector4 v1, SerializableVector4 v2, SerializableVector4 v3)
		{
			column0 = v0;
			column1 = v1;
			column2 = v2;
			column3 = v3;
		}

		/// <summary>
		/// UnityARMatrix4x4 cast to SerializableUnityARMatrix
		/// </summary>
		/// <param name="rValue">UnityARMatrix4x4</param>
		public static implicit operator serializableUnityARMatrix4x4(UnityARMatrix4x4 rValue)
		{
			// Each column becomes a new SerializableVector4, so the result shares nothing with the
			// source matrix.
			return new serializableUnityARMatrix4x4((SerializableVector4)rValue.column0,
													(SerializableVector4)rValue.column1,
													(SerializableVector4)rValue.column2,
													(SerializableVector4)rValue.column3);
		}

		/// <summary>
		/// SerializableUnityARMatrix4x4 cast to UnityARMatrix4x4
		/// </summary>
		/// <param name="rValue">SerializableUnityARMatrix4x4</param>
		public static implicit operator UnityARMatrix4x4(serializableUnityARMatrix4x4 rValue)
		{
			// Throws NullReferenceException if any column is null.
			return new UnityARMatrix4x4((Vector4)rValue.column0, (Vector4)rValue.column1, (Vector4)rValue.column2, (Vector4)rValue.column3);
		}

		/// <summary>
		/// Unity Matrix4x4 cast to Serializable
		/// </summary>
		/// <param name="rValue">Unity Matrix4x4</param>
		public static implicit operator serializableUnityARMatrix4x4(Matrix4x4 rValue)
		{
			// GetColumn(0..3) maps to column0..3 and the Matrix4x4 constructor takes columns, so a
			// round trip keeps the layout.
			return new serializableUnityARMatrix4x4((SerializableVector4)rValue.GetColumn(0), (SerializableVector4)rValue.GetColumn(1), (SerializableVector4)rValue.GetColumn(2), (SerializableVector4)rValue.GetColumn(3));
		}

		/// <summary>
		/// Serializable Matrix4x4 cast to regular Unity Matrix4x4
		/// </summary>
		/// <param name="rValue">Serializable Matrix4x4</param>
		public static implicit operator Matrix4x4(serializableUnityARMatrix4x4 rValue)
		{
			return new Matrix4x4((Vector4)rValue.column0, (Vector4)rValue.column1, (Vector4)rValue.column2, (Vector4)rValue.column3);
		}
	}

	/// <summary>
	/// Serializable array of floats
	/// </summary>
	[Serializable]
	public class serializableSHC
	{
		/// <summary>
		/// Raw float bytes, 4 per float, in BitConverter's machine byte order. For example, 9
		/// floats give 36 bytes.
		/// </summary>
		public byte[] shcData;

		public serializableSHC(byte[] inputSHCData)
		{
			shcData = inputSHCData;
		}

		public static implicit operator serializableSHC(float[] floatsSHC)
		{
			if (floatsSHC != null) 
			{
				byte[] bytes = new byte[floatsSHC.Length * 4];
				for(int i = 0; i < floatsSHC.Length; ++i)
				{
					Buffer.BlockCopy(BitConverter.GetBytes(floatsSHC[i]), 0, bytes, (i*4), 4);
				}
				return new serializableSHC(bytes);
			}
			// A null array becomes a wrapper with null data, which converts back to null.
			return new serializableSHC(null);
		}

		public static implicit operator float[](serializableSHC spc)
		{
			// The wrapper itself must not be null.
			if (spc.shcData != null) {
				// Integer division drops trailing bytes. For example, 10 bytes give 2 floats and
				// the last 2 bytes are ignored.
				int updatedFloatSize = spc.shcData.Length / 4;
				float[] bytesAsFloats = new float[updatedFloatSize];
				for(int i = 0; i < updatedFloatSize; ++i)
				{
					bytesAsFloats[i] = BitConverter.ToSingle(spc.shcData, (i * 4));
				}

				return bytesAsFloats;
			}

			return null;
		}
	}
}
