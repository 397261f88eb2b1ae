/*
 * Declares a pair of text-to-text encryption and decryption operations.
 */
namespace Ralsatra.GalteLin.Services
{
	public interface IDataEncryptionService
	{
		string EncryptData(string originalData);

		string DecryptData(string encryptedData);
	}
}
