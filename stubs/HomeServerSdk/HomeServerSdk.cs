// Stand-in for the Windows Home Server SDK (Microsoft.HomeServer.SDK.Interop.v1), which no registry
// serves and whose host can't run here. Only what src/ calls. It delivers the notifications written,
// one a line, to the file named by WHS_NOTIFICATIONS:
// UniqueID|Type|Severity|IsSuppressed|textHeader|textDescription|helpFilename|helpSection|helpLinkText
using System;
using System.IO;
using System.Threading;

namespace Microsoft.HomeServer.SDK.Interop.v1
{
	public enum WHS_Notification_Type { Added, Removed }

	public enum WHS_Notification_Severity { Warning, Error }

	public enum WHSBackupState { }

	public interface IDiskInfo { }

	public interface INotificationCallback
	{
		void NotificationChanged(string UniqueID, WHS_Notification_Type Type, WHS_Notification_Severity Severity, int IsSuppressed,
			string textHeader, string textDescription, string helpFilename, string helpSection, string helpLinkText);
		void BackupStateChanged(WHSBackupState State);
		void Disconnected();
		void PhysicalDiskChanged(IDiskInfo pDiskInfo);
		void ReConnected();
		void UserInfoChanged();
	}

	public interface IWHSInfo
	{
		void Init(string applicationName);
		void RegisterForNotifications(INotificationCallback callback);
	}

	public class WHSInfoClass : IWHSInfo
	{
		private string path = Environment.GetEnvironmentVariable("WHS_NOTIFICATIONS");
		private int delivered = 0;

		public void Init(string applicationName)
		{
		}

		/// <summary>
		/// Delivers the lines already in the file now, then those appended later on a thread of its own.
		/// </summary>
		public void RegisterForNotifications(INotificationCallback callback)
		{
			if (path == null)
				return;
			Deliver(callback);
			Thread watcher = new Thread(() => { while (true) { Thread.Sleep(500); Deliver(callback); } });
			watcher.IsBackground = true;
			watcher.Start();
		}

		private void Deliver(INotificationCallback callback)
		{
			string[] lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
			for (; delivered < lines.Length; delivered++)
			{
				if (lines[delivered].Trim() == "")
					continue;
				string[] f = (lines[delivered] + "||||||||").Split('|');
				callback.NotificationChanged(f[0], Enum.Parse<WHS_Notification_Type>(f[1]), Enum.Parse<WHS_Notification_Severity>(f[2]),
					f[3] == "1" ? 1 : 0, f[4], f[5], f[6], f[7], f[8]);
			}
		}
	}
}
