/*
 * Encrypts and decrypts strings with Rijndael, using a key and IV both built from the UTF-8 bytes
 * of one password. Encode turns UTF-8 text into Base64 ciphertext, and Decode reverses it. The
 * encryptor and decryptor are created in the constructor. When a transform cannot be reused, it is
 * disposed after use and recreated on the next call from the stored key and IV. The static helpers
 * build a fresh instance for each call.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Security
{
	public class AesCrypt
	{
		ICryptoTransform _encoder;
		ICryptoTransform _decoder;

		RijndaelManaged _rijndael;

		byte[] _key;
		byte[] _iv;

		public AesCrypt(string password)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(password);
			
			_rijndael = new RijndaelManaged();

			// Key and IV come from the same password bytes, each folded to the default size this
			// RijndaelManaged instance reports.
			_key					= ResizeBytesArray(bytes, _rijndael.Key.Length);
			_iv						= ResizeBytesArray(bytes, _rijndael.IV.Length);

			_encoder				= _rijndael.CreateEncryptor(_key, _iv);
			_decoder				= _rijndael.CreateDecryptor(_key, _iv);
		}

		public static string Encode(string clearText, string password)
		{
			return new AesCrypt(password).Encode(clearText);
		}

		public static string Decode(string codingText, string password)
		{
			return new AesCrypt(password).Decode(codingText);
		}

		/// <summary>
		/// Byte i lands at slot i % newSize, so later bytes overwrite earlier ones and a shorter
		/// input leaves the tail zero; for example, 20 bytes into 16 slots puts bytes 16 to 19 over
		/// slots 0 to 3.
		/// </summary>
		static byte[] ResizeBytesArray(byte[] value, int newSize)
		{
			var newArray = new byte[newSize];
			foreach (var i in Enumerable.Range(0, value.Length)) {
				newArray[i % newSize] = value[i];
			}

			return newArray;
		}

		public void Setup()
		{
			if (_encoder == null) {
				_encoder				= _rijndael.CreateEncryptor(_key, _iv);
			}
			if (_decoder == null) {
				_decoder				= _rijndael.CreateDecryptor(_key, _iv);
			}
		}

		public string Encode(string clearText)
		{
			// Empty text maps straight to empty without encrypting, matching Decode's handling of
			// empty input.
			if (clearText == string.Empty) {
				return string.Empty;
			}
			if (_encoder == null) {
				_encoder				= _rijndael.CreateEncryptor(_key, _iv);
			}
			byte[] bytes			= Encoding.UTF8.GetBytes(clearText);
			byte[] encryptBytes		= _encoder.TransformFinalBlock(bytes, 0, bytes.Length);
			// A transform that is not reusable is dropped here, and the null check above rebuilds
			// it next time.
			if (!_encoder.CanReuseTransform) {
				_encoder.Dispose();
				_encoder = null;
			}

			return Convert.ToBase64String(encryptBytes);
		}

		public string Decode(string codingText)
		{
			if (codingText == string.Empty) {
				return string.Empty;
			}

			if (_decoder == null) {
				_decoder				= _rijndael.CreateDecryptor(_key, _iv);
			}
			byte[] bytes			= Convert.FromBase64String(codingText);
			byte[] decryptBytes		= _decoder.TransformFinalBlock(bytes, 0, bytes.Length);
			if (!_decoder.CanReuseTransform) {
				_decoder.Dispose();
				_decoder = null;
			}

			return Encoding.UTF8.GetString(decryptBytes);
		}
	}
}
