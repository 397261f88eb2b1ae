using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.GalteLin.Services
{
	/// <summary>
	/// Covers the password-recovery files: a password is derived from a lock file, and one overload
	/// also returns the login name read from it. An unlock file is written with data encrypted
	/// first.
	/// </summary>
	public interface IPasswordGenerator
	{
		/// <summary>
		/// Generates the password.
		/// </summary>
		/// <param name="pathOfFile">Path of the lock file.</param>
		/// <returns>Returns the generated password</returns>
		string GeneratePasswordFromLockFile(string pathOfFile);

		/// <summary>
		/// Creates the unlock file
		/// </summary>
		/// <param name="data">Data which will be encrypted before adding it to the unlock file</param>
		/// <param name="selectedFilePath">Path where unlock file gets saved</param>
		void CreateUnlockFile(string data, string selectedFilePath);

		/// <summary>
		/// Generates the lock password and loginName from lock file.
		/// </summary>
		/// <param name="pathOfFile">Path of the lock file.</param>
		/// <param name="userName">Login name.</param>
		/// <returns>Returns the generated password</returns>
		[SuppressMessage("Microsoft.Design", "CA1021:Avoid out parameters", Justification = "XY: Mircosoft allows to suppress them: http://msdn.microsoft.com/en-us/library/ms182131.aspx")]
		string GeneratePasswordFromLockFile(string pathOfFile, out string userName);
	}
}
