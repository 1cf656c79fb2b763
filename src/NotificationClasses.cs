using System;
using Microsoft.HomeServer.SDK.Interop.v1;
using System.Collections.Generic;

namespace Twitter_Test
{
	#region Nested Types
	/// <summary>
	/// One notification as reported to NotificationChanged, kept by UniqueID.
	/// </summary>
	class NotificationItem
	{
		/// <summary>
		/// Notifications have unique IDs.
		/// </summary>
		private string _UniqueID;
		public string UniqueID
		{
			get { return _UniqueID; }
			set { _UniqueID = value; }
		}

		/// <summary>
		/// Severity of this notification, see WHS_Notification_Severity
		/// </summary>
		private WHS_Notification_Severity _Severity;
		public WHS_Notification_Severity Severity
		{
			get { return _Severity; }
			set { _Severity = value; }
		}

		/// <summary>
		/// If true, another notification has been issued, so the user is aware of what is
		/// going on.
		/// </summary>
		private bool _IsSuppressed;
		public bool IsSuppressed
		{
			get { return _IsSuppressed; }
			set { _IsSuppressed = value; }
		}

		/// <summary>
		/// Short text to display in a list box
		/// </summary>
		private string _textHeader;
		public string textHeader
		{
			get { return _textHeader; }
			set { _textHeader = value; }
		}

		/// <summary>
		/// Long text with all the details
		/// </summary>
		private string _textDescription;
		public string textDescription
		{
			get { return _textDescription; }
			set { _textDescription = value; }
		}

		/// <summary>
		/// Private helper file - able to be redirected from the underlying file
		/// </summary>
		private string _helpFilename;
		public string helpFilename
		{
			get { return _helpFilename; }
			set { _helpFilename = value; }
		}

		/// <summary>
		/// Helper ID, behind the file
		/// </summary>
		private string _helpSection;
		public string helpSection
		{
			get { return _helpSection; }
			set { _helpSection = value; }
		}

		/// <summary>
		/// Text for a help link
		/// </summary>
		private string _helpLinkText;
		public string helpLinkText
		{
			get { return _helpLinkText; }
			set { _helpLinkText = value; }
		}

		/// <summary>
		/// Constructor that assigns all of the members all at once
		/// </summary>
		public NotificationItem(string UniqueID,
			WHS_Notification_Severity Severity,
			int IsSuppressed,
			string textHeader,
			string textDescription,
			string helpFilename,
			string helpSection,
			string helpLinkText)
		{
			this.UniqueID = UniqueID;
			this.Severity = Severity;
			// Only exactly 1 counts as suppressed. 0, 2, -1 and any other value all give false.
			this.IsSuppressed = IsSuppressed == 1;
			this.textHeader = textHeader;
			this.textDescription = textDescription;
			this.helpFilename = helpFilename;
			this.helpSection = helpSection;
			this.helpLinkText = helpLinkText;
		}
	}
	#endregion Nested Types

	public class HealthChangedEventArgs : EventArgs
	{
		private HealthState _Health;
		public HealthState Health
		{
			get { return _Health; }
			set { _Health = value; }
		}

		public HealthChangedEventArgs(HealthState health)
		{
			this.Health = health;
		}

	}

	/// <summary>
	/// None appears only as the starting value before any notification has been processed.
	/// </summary>
	public enum HealthState
	{
		None = 0,
		Healthy = 1,
		Warning = 2,
		Error = 3
	}

	/// <summary>
	/// Receives Windows Home Server callbacks. Only NotificationChanged changes state; the other
	/// callbacks do nothing.
	/// </summary>
	public class NotificationCallbackClass : INotificationCallback
	{

		private Dictionary<string, NotificationItem> notificationItems = new Dictionary<string, NotificationItem>();
		private HealthState currentHealth = HealthState.None;


		public event EventHandler<HealthChangedEventArgs> HealthChanged;
		protected void OnHealthChanged(object sender, HealthChangedEventArgs e)
		{
			// The local copy keeps a handler removed after the null check from leaving a null
			// delegate to invoke.
			EventHandler<HealthChangedEventArgs> handler = HealthChanged;
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// There's no agent registration for the DLL, so it is
		/// up to the DLL to maintain a local database of the current set of notifications
		/// and from them figure out what the aggregate health of the system is.
		/// </summary>
		/// <remarks>
		/// Since WHS uses the agent runtime, the event NotificationChanged will
		/// arrive on a seperate thread from the main thread.
		/// </remarks>
		public HealthState GetHealthState()
		{
			int numWarnings = 0;
			int numErrors = 0;

			// An empty dictionary gives Healthy. Severities other than Warning and Error are not
			// counted.
			foreach (NotificationItem item in notificationItems.Values)
			{
				// Don't want to count any notifications that are suppressed.
				if (item.Severity == WHS_Notification_Severity.Warning && !item.IsSuppressed)
					numWarnings++;
				else if (item.Severity == WHS_Notification_Severity.Error && !item.IsSuppressed)
					numErrors++;
			}

			// Error takes precedence over warning.
			if (numErrors > 0)
				return HealthState.Error;
			else if (numWarnings > 0)
				return HealthState.Warning;

			return HealthState.Healthy;
		}


		public void NotificationChanged(
			string UniqueID,
			WHS_Notification_Type Type,
			WHS_Notification_Severity Severity,
			int IsSuppressed,
			string textHeader,
			string textDescription,
			string helpFilename,
			string helpSection,
			string helpLinkText)
		{
			// The item is built before Type is checked. For Removed only its UniqueID is used.
			NotificationItem newNotificationItem = new NotificationItem(
			   UniqueID,
			   Severity,
			   IsSuppressed,
			   textHeader,
			   textDescription,
			   helpFilename,
			   helpSection,
			   helpLinkText);

			HealthState newHealth;

			if (Type == WHS_Notification_Type.Added)
			{
				// The indexer overwrites, so an Added with a UniqueID already present replaces the
				// earlier item instead of throwing as Add would.
				notificationItems[newNotificationItem.UniqueID] = newNotificationItem;
			}
			else if (Type == WHS_Notification_Type.Removed)
			{
				// A Removed for an unknown ID is ignored. Any other Type leaves the dictionary as
				// it is, but health is still recomputed below.
				if (notificationItems.ContainsKey(newNotificationItem.UniqueID))
				{
					notificationItems.Remove(newNotificationItem.UniqueID);
				}
			}

			newHealth = GetHealthState();
			// GetHealthState never returns None and currentHealth starts as None, so the first
			// notification always raises HealthChanged.
			if (currentHealth != newHealth)
			{
				// currentHealth is set only after the handlers return. If a handler throws, the
				// old value stays and the next notification raises the event again.
				OnHealthChanged(this, new HealthChangedEventArgs(newHealth));
				currentHealth = newHealth;
			}

		}

		public void BackupStateChanged(WHSBackupState State)
		{
		}

		public void Disconnected()
		{
		}

		public void PhysicalDiskChanged(IDiskInfo pDiskInfo)
		{
		}

		public void ReConnected()
		{
		}

		public void UserInfoChanged()
		{
		}

	}
}
