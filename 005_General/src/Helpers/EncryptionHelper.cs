/*
 * Encrypts text with a passphrase and decrypts it back. Both methods derive the same 256-bit key
 * from the passphrase with PasswordDeriveBytes and run Rijndael in CBC mode with the shared fixed
 * initialization vector. Encrypt turns UTF-8 text into Base64 ciphertext, and Decrypt needs that
 * Base64 and the same passphrase to restore the text.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Helpers
{
	public static class EncryptionHelper
	{
		/// <summary>
		/// Key size in bits; divided by 8 it gives the 32 key bytes requested from the derivation.
		/// </summary>
		private const Int32 keysize = 256;
		private static readonly byte[] initVectorBytes = Encoding.ASCII.GetBytes("tu89geji340t89u2");

		public static string Encrypt(string plainText, string passPhrase)
		{
			byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

			using(PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null))
			{
				byte[] keyBytes = password.GetBytes(keysize / 8);

				using(RijndaelManaged symmetricKey = new RijndaelManaged())
				{
					symmetricKey.Mode = CipherMode.CBC;
					using(ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
					{
						using(MemoryStream memoryStream = new MemoryStream())
						{
							using(CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
							{
								cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
								// The final padded block is written only on this flush, so it must
								// come before the memory stream is read.
								cryptoStream.FlushFinalBlock();

								return Convert.ToBase64String(memoryStream.ToArray());
							}
						}
					}
				}
			}

		}



		public static string Decrypt(string cipherText, string passPhrase)
		{
			byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
			using(PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null))
			{
				byte[] keyBytes = password.GetBytes(keysize / 8);
				using(RijndaelManaged symmetricKey = new RijndaelManaged())
				{
					symmetricKey.Mode = CipherMode.CBC;
					using(ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
					{
						using(MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
						{
							using(CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
							{
								// The plaintext is never longer than the ciphertext, and only the
								// bytes actually read are decoded.
								byte[] plainTextBytes = new byte[cipherTextBytes.Length];
								var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
								return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
							}
						}
					}
				}
			}
		}
	}
}
