/*
 * Maps the XML returned by the status service onto classes for XmlSerializer, which matches each
 * element to the property with the same name. PostTweet uses Status as the root of its reply,
 * while statuses wraps a list of the same elements, each with a nested User.
 */
using System.Xml.Serialization;


namespace Twitter_Test
{
	#region xmlObjs 
	//<?xml version="1.0" encoding="UTF-8"?>
	//<statuses type="array">
	//  <status>
	//    <created_at>Thu Nov 27 21:26:02 +0000 2008</created_at>
	//    <id>1033260120</id>
	//    <text>Twitter Client working !</text>
	//    <source>web</source>
	//    <truncated>false</truncated>
	//    <in_reply_to_status_id></in_reply_to_status_id>
	//    <in_reply_to_user_id></in_reply_to_user_id>
	//    <favorited>false</favorited>
	//    <in_reply_to_screen_name></in_reply_to_screen_name>
	//    <user>
	//      <id></id>
	//      <name></name>
	//      <screen_name></screen_name>
	//      <location></location>
	//      <description></description>
	//      <profile_image_url></profile_image_url>
	//      <url></url>
	//      <protected>false</protected>
	//      <followers_count>0</followers_count>
	//    </user>
	//  </status>
	//</statuses>

	[XmlRoot("statuses")]
	public class statuses
	{
		/// <summary>
		/// Filled by XmlSerializer from the status children of the root; it stays null when none
		/// are present.
		/// </summary>
		private Status[] statusField;

		/// <summary>
		/// Without a wrapper element, each status element sits directly under statuses, as in the
		/// sample above.
		/// </summary>
		[XmlElement("status")]
		public Status[] status
		{
			get { return this.statusField; }
			set { this.statusField = value; }
		}
	}

	/// <summary>
	/// The root name lets a lone status element deserialize straight into this class.
	/// </summary>
	[XmlRoot("status")]
	public class Status
	{
		private string created_atField;
		/// <summary>
		/// The text must be a whole number within int range; the sample id 1033260120 fits below
		/// 2147483647.
		/// </summary>
		private int idField;
		private string textField;
		private string sourceField;
		private bool truncatedField;
		/// <summary>
		/// The reply fields are strings, so the empty elements in the sample deserialize as empty
		/// text instead of failing number parsing.
		/// </summary>
		private string in_reply_to_status_idField;
		private string in_reply_to_user_idField;
		private bool favoritedField;
		private string in_reply_to_screen_nameField;
		/// <summary>
		/// Filled from the nested user element; it stays null when that element is missing.
		/// </summary>
		private User userField;

		public string created_at
		{
			get { return this.created_atField; }
			set { this.created_atField = value; }
		}

		public int id
		{
			get { return this.idField; }
			set { this.idField = value; }
		}

		public string text
		{
			get { return this.textField; }
			set { this.textField = value; }
		}

		public string source
		{
			get { return this.sourceField; }
			set { this.sourceField = value; }
		}

		/// <summary>
		/// Booleans expect true or false text, as in the sample's false.
		/// </summary>
		public bool truncated
		{
			get { return this.truncatedField; }
			set { this.truncatedField = value; }
		}

		public string in_reply_to_status_id
		{
			get { return this.in_reply_to_status_idField; }
			set { this.in_reply_to_status_idField = value; }
		}

		public string in_reply_to_user_id
		{
			get { return this.in_reply_to_user_idField; }
			set { this.in_reply_to_user_idField = value; }
		}

		public bool favorited
		{
			get { return this.favoritedField; }
			set { this.favoritedField = value; }
		}

		public string in_reply_to_screen_name
		{
			get { return this.in_reply_to_screen_nameField; }
			set { this.in_reply_to_screen_nameField = value; }
		}

		public User user
		{
			get { return this.userField; }
			set { this.userField = value; }
		}
	}

	/// <summary>
	/// Holds the author details nested inside each status element.
	/// </summary>
	public class User
	{
		private int idField;
		private string nameField;
		private string screen_nameField;
		private string locationField;
		private string descriptionField;
		private string profile_image_urlField;
		private string urlField;
		private bool protectedField;
		private int followers_countField;

		public int id
		{
			get { return this.idField; }
			set { this.idField = value; }
		}


		public string name
		{
			get { return this.nameField; }
			set { this.nameField = value; }
		}


		public string screen_name
		{
			get { return this.screen_nameField; }
			set { this.screen_nameField = value; }
		}


		public string location
		{
			get { return this.locationField; }
			set { this.locationField = value; }
		}


		public string description
		{
			get { return this.descriptionField; }
			set { this.descriptionField = value; }
		}


		public string profile_image_url
		{
			get { return this.profile_image_urlField; }
			set { this.profile_image_urlField = value; }
		}


		public string url
		{
			get { return this.urlField; }
			set { this.urlField = value; }
		}

		/// <summary>
		/// The element keeps its XML name, protected, while the property is capitalised because
		/// protected is a C# keyword.
		/// </summary>
		[XmlElement("protected")]
		public bool Protected
		{
			get { return this.protectedField; }
			set { this.protectedField = value; }
		}

		/// <summary>
		/// Must be whole-number text, such as the sample's 0.
		/// </summary>
		public int followers_count
		{
			get { return this.followers_countField; }
			set { this.followers_countField = value; }
		}
	}
	#endregion
}
