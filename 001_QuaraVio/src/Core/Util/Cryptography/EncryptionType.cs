/*
 * Encryption choices. EncrypterBase transforms only AES and passes None and MD5 data through
 * unchanged.
 */
namespace QuaraVio.Core.Util.Cryptography
{
	public enum EncryptionType
	{
		None = 0,
		AES = 1,
		MD5 = 2,
	}
}
