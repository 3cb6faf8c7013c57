using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The password step of the account requests: a password never travels as typed, it is mixed with
/// the session's hash key (sent by the server at login) and sent as base64. The server, knowing
/// the key it handed out, undoes the mix.
/// </summary>
public static class SBCrypto
{
	private static byte[] KeyStream(string inHashKey, int inLength)
	{
		byte[] result = new byte[inLength];
		using (SHA256 sha = SHA256.Create())
		{
			byte[] block = sha.ComputeHash(Encoding.UTF8.GetBytes(inHashKey ?? string.Empty));
			for (int i = 0; i < inLength; i++)
			{
				if (i > 0 && i % block.Length == 0)
				{
					block = sha.ComputeHash(block);
				}
				result[i] = block[i % block.Length];
			}
		}
		return result;
	}

	public static string EncryptPassword(string inPassword, string inHashKey)
	{
		byte[] data = Encoding.UTF8.GetBytes(inPassword ?? string.Empty);
		byte[] key = KeyStream(inHashKey, data.Length);
		for (int i = 0; i < data.Length; i++)
		{
			data[i] ^= key[i];
		}
		return Convert.ToBase64String(data);
	}

	public static string DecryptPassword(string inEncrypted, string inHashKey)
	{
		byte[] data = Convert.FromBase64String(inEncrypted ?? string.Empty);
		byte[] key = KeyStream(inHashKey, data.Length);
		for (int i = 0; i < data.Length; i++)
		{
			data[i] ^= key[i];
		}
		return Encoding.UTF8.GetString(data);
	}
}
