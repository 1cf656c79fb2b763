/*
 * Registers a notification callback with the home server SDK, prints the aggregate health it
 * computes, then subscribes to that callback's HealthChanged event so that each later change is
 * echoed to the console and posted as a status update over HTTP. Main blocks on Console.ReadLine
 * to keep the process alive while notifications arrive.
 */
using System;
using System.Text;
using Microsoft.HomeServer.SDK.Interop.v1;
using System.Net;
using System.IO;
using System.Xml.Serialization;

namespace Twitter_Test
{
	class Program
	{
		/// <summary>
		/// Both credentials are read once from the environment when the class is first used; an
		/// unset variable yields null, which string concatenation in PostTweet treats as empty.
		/// </summary>
		static String username = Environment.GetEnvironmentVariable("TWITTER_USERNAME");
		static String password = Environment.GetEnvironmentVariable("TWITTER_PASSWORD");

		static void Main(string[] args)
		{
			IWHSInfo myInfo = new WHSInfoClass();
			myInfo.Init("WHS Twitter Client");

			NotificationCallbackClass notificationClass = new NotificationCallbackClass();
			myInfo.RegisterForNotifications(notificationClass);
			Console.WriteLine("Current State: " + notificationClass.GetHealthState().ToString());

			notificationClass.HealthChanged += new EventHandler<HealthChangedEventArgs>(notificationClass_HealthChanged);

			Console.WriteLine("Monitoring for health changes. Press <ENTER> to exit.");
			Console.ReadLine();
		}


		/// <summary>
		/// Runs on whichever thread raises HealthChanged; the Status returned by PostTweet is
		/// discarded, and any exception from the HTTP call propagates back to that caller.
		/// </summary>
		static void notificationClass_HealthChanged(object sender, HealthChangedEventArgs e)
		{
			Console.WriteLine("Current State " + e.Health.ToString());

			PostTweet(username, password, "Your Windows Home Server's health is now: " + e.Health.ToString());
		}


		static Status PostTweet(string username, string password, string message)
		{
			// Builds the Basic authentication value by Base64-encoding "username:password"; for
			// example "a:b" becomes "YTpi".
			string token = Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
			byte[] buffer = Encoding.ASCII.GetBytes("status=" + message);

			// TWITTER_URL, when set, replaces the default update endpoint.
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(Environment.GetEnvironmentVariable("TWITTER_URL") ?? "https://twitter.com/statuses/update.xml");
			request.Method = "POST";
			request.Headers.Add("Authorization", "Basic " + token);
			request.ContentType = "application/x-www-form-urlencoded";
			// ContentLength must equal the number of bytes written to the request stream below.
			request.ContentLength = buffer.Length;
			// Setting this stops the client from sending an Expect: 100-continue header, so the
			// body is sent right away.
			request.ServicePoint.Expect100Continue = false; // dont know why this stops twitter from stalling?
			Stream reqStream = request.GetRequestStream();
			reqStream.Write(buffer, 0, buffer.Length);
			reqStream.Close();

			// GetResponse throws a WebException for error status codes, so only a successful
			// response reaches the reader.
			HttpWebResponse wr = request.GetResponse() as HttpWebResponse;
			StreamReader sr = new StreamReader(wr.GetResponseStream());
			string xmlResponse = sr.ReadToEnd();
			sr.Close();
			wr.Close();

			// The reply is read as a single status element rather than the statuses list.
			XmlSerializer serz = new XmlSerializer(typeof(Status));
			return serz.Deserialize(new StringReader(xmlResponse)) as Status;
		}

	}
}
