/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the digest as lowercase hexadecimal, two
 * characters per byte.
 */
using System.Security.Cryptography;
using System.Text;

namespace Helpers
{
	public static class SecurityHelper
	{
		/// <summary>
		/// Calculates a md5 hash key.
		/// </summary>
		public static string CalculateMd5Hash(string value)
		{
			using(MD5 md5 = MD5.Create())
			{
				byte[] data = md5.ComputeHash(Encoding.UTF8.GetBytes(value));
				StringBuilder sb = new StringBuilder();
				for(int i = 0;i < data.Length;i++)
				{
					sb.Append(data[i].ToString("x2"));
				}
				return sb.ToString();
			}
		}
	}
}
