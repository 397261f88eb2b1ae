/*
 * Declares checks of an entered PIN against deserialized ServiceLoginData, plus hashing of a PIN.
 */
namespace Ralsatra.GalteLin.Services
{
	public interface IPinValidationService
	{
		bool IsPinValid(string enteredPin, ServiceLoginData deserializedServiceFile);
		int GetPinIndex(string enteredPin, ServiceLoginData deserializedServiceFile);
        string GetHashedPin(string enteredPin);
	}
}
