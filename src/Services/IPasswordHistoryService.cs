/*
 * Declares per-user password recording and a reuse check, plus the history's size.
 */
namespace Ralsatra.GalteLin.Services
{
	public interface IPasswordHistoryService
	{
		int HistorySize { get; }

		void AddPasswordToHistory(string userName, string password);

		bool IsPasswordAlreadyUsed(string userName, string password);
	}
}
