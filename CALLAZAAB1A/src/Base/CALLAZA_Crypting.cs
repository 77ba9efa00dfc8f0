/*
 * Encrypts and decrypts strings with AES under a key built from a key name and the secret given at
 * construction. Each encryption draws a fresh random IV and stores it as the first 16 bytes of the
 * Base64 result, so decryption needs only the same key name and secret.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CALLAZA.Base
{
	/// <summary>
	/// Symmetric cipher (AES) of stored logins; the first argument names the key. A value that is
	/// not a ciphertext of this class decrypts to an empty value.
	/// </summary>
	public class CALLAZA_Crypting
	{
		private string callaza_i_sSecret;

		public CALLAZA_Crypting(string callaza_a_sSecret)
		{
			callaza_i_sSecret = callaza_a_sSecret;
		}

		/// <summary>
		/// The key is the SHA-256 hash of key name, a bar and the secret, which gives 32 bytes and
		/// so AES-256. The same pair always yields the same key, and the caller disposes the
		/// returned object.
		/// </summary>
		private Aes CALLAZA_m_CreateAes(string callaza_a_sKeyName)
		{
			Aes callaza_l_oAes = Aes.Create();
			using (SHA256 callaza_l_oSha = SHA256.Create())
			{
				callaza_l_oAes.Key = callaza_l_oSha.ComputeHash(Encoding.UTF8.GetBytes(callaza_a_sKeyName + "|" + callaza_i_sSecret));
			}
			return callaza_l_oAes;
		}

		public string CALLAZA_m_EncryptDataG(string callaza_a_sKeyName, string callaza_a_sValue)
		{
			// Null or empty input returns "" and no ciphertext, so an empty stored value stays
			// empty.
			if (string.IsNullOrEmpty(callaza_a_sValue)) return "";
			using (Aes callaza_l_oAes = CALLAZA_m_CreateAes(callaza_a_sKeyName))
			{
				callaza_l_oAes.GenerateIV();
				byte[] callaza_l_bData = Encoding.UTF8.GetBytes(callaza_a_sValue);
				byte[] callaza_l_bCipher = callaza_l_oAes.CreateEncryptor().TransformFinalBlock(callaza_l_bData, 0, callaza_l_bData.Length);
				// The result is the 16-byte IV followed by the ciphertext. For example, a 5-byte
				// value pads to one 16-byte block, which gives 32 bytes and 44 Base64 characters.
				byte[] callaza_l_bResult = new byte[16 + callaza_l_bCipher.Length];
				callaza_l_oAes.IV.CopyTo(callaza_l_bResult, 0);
				callaza_l_bCipher.CopyTo(callaza_l_bResult, 16);
				return Convert.ToBase64String(callaza_l_bResult);
			}
		}

		public string CALLAZA_m_DecryptDataG(string callaza_a_sKeyName, string callaza_a_sValue)
		{
			try
			{
				byte[] callaza_l_bData = Convert.FromBase64String(callaza_a_sValue);
				using (Aes callaza_l_oAes = CALLAZA_m_CreateAes(callaza_a_sKeyName))
				{
					byte[] callaza_l_bIV = new byte[16];
					Array.Copy(callaza_l_bData, callaza_l_bIV, 16);
					callaza_l_oAes.IV = callaza_l_bIV;
					return Encoding.UTF8.GetString(callaza_l_oAes.CreateDecryptor().TransformFinalBlock(callaza_l_bData, 16, callaza_l_bData.Length - 16));
				}
			}
			catch
			{
				// Bad or null Base64, data shorter than 16 bytes, and padding errors from a wrong
				// key all end here as "".
				return "";
			}
		}
	}
}
