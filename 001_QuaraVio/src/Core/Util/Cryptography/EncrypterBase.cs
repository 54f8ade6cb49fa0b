using System;
using System.Security.Cryptography;
using System.Text;
using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.Core.Util.Cryptography
{
	public abstract class EncrypterBase
	{
		#region Constructor - destructor

		protected EncrypterBase ()
		{

		}

		#endregion Constructor - destructor

		#region Properties - Indexers

		/// <summary>
		/// Key used by the overloads that take no key argument; subclasses override it to supply
		/// one.
		/// </summary>
		public virtual string DefaultEncryptKey
		{
			get
			{
				return string.Empty;
			}
		}

		#endregion Properties - Indexers

		#region Methods

		/// <summary>
		/// Encrypts a string with the default key. Returns a Base64 cipher text for AES, otherwise the input unchanged.
		/// </summary>
		public string Encrypt(EncryptionType encryptionType, string fileData)
		{
			return this.Encrypt(encryptionType, fileData, this.DefaultEncryptKey);
		}

		/// <summary>
		/// Encrypts a string with the given key. Returns a Base64 cipher text for AES, otherwise the input unchanged.
		/// </summary>
		public string Encrypt(EncryptionType encryptionType, string fileData, string encryptKey)
		{
			// Only AES transforms the text. None, MD5 and any other value return fileData as is,
			// so Decrypt must be given the same type.
			string returnValue = string.Empty;
			switch (encryptionType)
			{
			case EncryptionType.AES:
				returnValue = this.EncryptWithAES (fileData, encryptKey);
				break;
			default:
				returnValue = fileData;
				break;
			}

			return returnValue;
		}

		/// <summary>
		/// Decrypts a string with the default key. Returns the clear text for AES, otherwise the input unchanged.
		/// </summary>
		public string Decrypt(EncryptionType encryptionType, string fileData)
		{
			return this.Decrypt(encryptionType, fileData, this.DefaultEncryptKey);
		}

		/// <summary>
		/// Decrypts a string with the given key. Returns the clear text for AES, otherwise the input unchanged.
		/// </summary>
		public string Decrypt(EncryptionType encryptionType, string fileData, string encryptKey)
		{
			string returnValue = string.Empty;
			switch (encryptionType)
			{
			case EncryptionType.AES:
				returnValue = this.DecryptWithAES (fileData, encryptKey);
				break;
			default:
				returnValue = fileData;
				break;
			}

			return returnValue;
		}

		#region Helpers Methods

		private string EncryptWithAES(string fileData, string encryptKey)
		{
			Quavarel.Log ("Encrypting input");

			// The key must be 16, 24 or 32 bytes after UTF-8 encoding, or setting Key throws.
			// Non-ASCII characters take more than one byte each.
			byte[] keyArray = System.Text.Encoding.UTF8.GetBytes (encryptKey);
			// A null fileData makes GetBytes throw.
			byte[] toEncryptArray = System.Text.UTF8Encoding.UTF8.GetBytes (fileData);

			RijndaelManaged rDel = new RijndaelManaged ();
			rDel.Key = keyArray;
			// Mode, padding and key must match DecryptWithAES exactly, or the stored text cannot
			// be read back.
			rDel.Mode = CipherMode.ECB;
			rDel.Padding = PaddingMode.PKCS7;
			ICryptoTransform cTransform = rDel.CreateEncryptor ();
			// PKCS7 pads up to the next 16-byte block: 20 bytes become 32, which is 44 Base64
			// characters. Empty input still gives one block.
			byte[] resultArray = cTransform.TransformFinalBlock (toEncryptArray, 0, toEncryptArray.Length);
			string returnValue = Convert.ToBase64String (resultArray, 0, resultArray.Length);
			if (
				string.IsNullOrEmpty (returnValue)) {
				Quavarel.LogError ("Error encrypting data");
			}
			return returnValue;
		}

		private string DecryptWithAES(string fileData, string encryptKey)
		{
			byte[] keyArray = System.Text.Encoding.UTF8.GetBytes (encryptKey);
			// Input must be Base64 from EncryptWithAES; any other text makes FromBase64String
			// throw FormatException.
			byte[] toEncryptArray = Convert.FromBase64String (fileData);

			RijndaelManaged rDel = new RijndaelManaged ();
			rDel.Key = keyArray;
			rDel.Mode = CipherMode.ECB;
			rDel.Padding = PaddingMode.PKCS7;
			ICryptoTransform cTransform = rDel.CreateDecryptor ();
			// A wrong key or altered data can fail the padding check and throw
			// CryptographicException.
			byte[] resultArray = cTransform.TransformFinalBlock (toEncryptArray, 0, toEncryptArray.Length);
			string returnValue = System.Text.UTF8Encoding.UTF8.GetString (resultArray);
			if (
				string.IsNullOrEmpty (returnValue)) {
				Debug.LogError ("Error decrypting data");
			}
			return returnValue;
		}
		#endregion Helpers Methods
		#endregion Methods


	}
}
