using System;
using System.Security.Cryptography;

namespace Alvanix.rLib
{
	/// <summary>
	/// AES-256-CBC with a key derived from the password (PBKDF2-SHA256, the random IV as salt).
	/// Output: the 16-byte IV, then the cipher text.
	/// </summary>
	public static class rEncryption
	{
		const int Iterations = 10000;

		static Aes Create(string pass, byte[] iv)
		{
			Aes aes = Aes.Create();
			aes.Key = Rfc2898DeriveBytes.Pbkdf2(pass, iv, Iterations, HashAlgorithmName.SHA256, 32);
			return aes;
		}

		public static byte[] Encrypt(byte[] data, string pass)
		{
			byte[] iv = RandomNumberGenerator.GetBytes(16);
			using (Aes aes = Create(pass, iv))
			{
				byte[] cipher = aes.EncryptCbc(data, iv);
				byte[] result = new byte[iv.Length + cipher.Length];
				iv.CopyTo(result, 0);
				cipher.CopyTo(result, iv.Length);
				return result;
			}
		}

		/// <summary>Decrypts src from offset on (what Encrypt returned).</summary>
		public static byte[] Decrypt(byte[] src, int offset, string pass)
		{
			byte[] iv = new ReadOnlySpan<byte>(src, offset, 16).ToArray();
			using (Aes aes = Create(pass, iv))
			{
				return aes.DecryptCbc(new ReadOnlySpan<byte>(src, offset + 16, src.Length - offset - 16), iv);
			}
		}
	}
}
