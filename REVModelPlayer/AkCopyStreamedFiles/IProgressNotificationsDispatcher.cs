/*
 * Receives per-substep progress signals and log message text.
 */
namespace AkCopyStreamedFiles
{
	interface IProgressNotificationsDispatcher
	{
		void NotifySubstep();
		void NotifyLogMsg(string in_szMsg);
	}
}
