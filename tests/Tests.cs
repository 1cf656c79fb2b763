using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Serialization;
using Microsoft.HomeServer.SDK.Interop.v1;
using Twitter_Test;
using Xunit;

public class Tests
{
	[Fact]
	public void HealthIsTheWorstUnsuppressedNotificationAndChangesAreRaisedOnce()
	{
		// Health is read before any notification, so Healthy is the starting state, and each event
		// appends its new state to changes.
		NotificationCallbackClass notifications = new NotificationCallbackClass();
		List<HealthState> changes = new List<HealthState>();
		notifications.HealthChanged += (sender, e) => changes.Add(e.Health);
		Assert.Equal(HealthState.Healthy, notifications.GetHealthState());

		Notify(notifications, "disk1", WHS_Notification_Type.Added, WHS_Notification_Severity.Warning, 0);
		Notify(notifications, "disk2", WHS_Notification_Type.Added, WHS_Notification_Severity.Error, 1);
		Notify(notifications, "disk3", WHS_Notification_Type.Added, WHS_Notification_Severity.Error, 0);
		Notify(notifications, "disk4", WHS_Notification_Type.Added, WHS_Notification_Severity.Warning, 0);
		Notify(notifications, "unknown", WHS_Notification_Type.Removed, WHS_Notification_Severity.Error, 0);
		Notify(notifications, "disk3", WHS_Notification_Type.Removed, WHS_Notification_Severity.Error, 0);
		Notify(notifications, "disk1", WHS_Notification_Type.Removed, WHS_Notification_Severity.Warning, 0);
		Notify(notifications, "disk4", WHS_Notification_Type.Removed, WHS_Notification_Severity.Warning, 0);
		// Trace: disk1 Warning gives Warning; suppressed disk2 is ignored; disk3 Error gives
		// Error; disk4 Warning leaves Error and raises nothing; removing unknown changes nothing;
		// removing disk3 leaves disk1 and disk4, so Warning; removing disk1 raises nothing;
		// removing disk4 gives Healthy.
		Assert.Equal(new[] { HealthState.Warning, HealthState.Error, HealthState.Warning, HealthState.Healthy }, changes);
	}

	/// <summary>
	/// Only id, type, severity and the suppressed flag vary; the text fields are fixed.
	/// </summary>
	static void Notify(NotificationCallbackClass notifications, string id, WHS_Notification_Type type, WHS_Notification_Severity severity, int suppressed)
	{
		notifications.NotificationChanged(id, type, severity, suppressed, "header", "description", "", "", "");
	}

	[Fact]
	public void ProgramTweetsEachHealthChange()
	{
		// Binding to port 0 makes the OS pick a free port, which is released again so HttpListener
		// can claim it.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener twitter = new HttpListener();
		twitter.Prefixes.Add("http://127.0.0.1:" + port + "/");
		twitter.Start();
		string notificationsFile = Path.GetTempFileName();

		// Runs the program's built assembly from the test output folder with dotnet.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Twitter_Test.dll") + "\"");
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		start.Environment["WHS_NOTIFICATIONS"] = notificationsFile;
		start.Environment["TWITTER_URL"] = "http://127.0.0.1:" + port + "/statuses/update.xml";
		start.Environment["TWITTER_USERNAME"] = "homeserver";
		start.Environment["TWITTER_PASSWORD"] = "secret";
		Process program = Process.Start(start);
		try
		{
			// Reading these first two lines waits until the program has started monitoring.
			Assert.Equal("Current State: Healthy", program.StandardOutput.ReadLine());
			Assert.StartsWith("Monitoring", program.StandardOutput.ReadLine());

			File.AppendAllText(notificationsFile, "disk1|Added|Warning|0|Disk nearly full\n");
			// Each health change must produce exactly one post, in order, before the next line is
			// appended.
			AnswerPost(twitter, "status=Your Windows Home Server's health is now: Warning");
			File.AppendAllText(notificationsFile, "disk1|Removed|Warning|0\n");
			AnswerPost(twitter, "status=Your Windows Home Server's health is now: Healthy");

			// An empty input line ends the program, and it must exit within ten seconds.
			program.StandardInput.WriteLine();
			Assert.True(program.WaitForExit(10000));
			Assert.Contains("Current State Warning", program.StandardOutput.ReadToEnd());
		}
		finally
		{
			// Runs even when an assertion fails, so a stuck child is killed and the port and temp
			// file are released.
			if (!program.HasExited)
				program.Kill();
			twitter.Stop();
			File.Delete(notificationsFile);
		}
	}

	static void AnswerPost(HttpListener twitter, string expectedBody)
	{
		// Waits at most ten seconds for the program's next request.
		System.Threading.Tasks.Task<HttpListenerContext> next = twitter.GetContextAsync();
		Assert.True(next.Wait(10000), "no post arrived");
		HttpListenerRequest request = next.Result.Request;
		Assert.Equal("POST", request.HttpMethod);
		Assert.Equal("/statuses/update.xml", request.Url.AbsolutePath);
		Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("homeserver:secret")), request.Headers["Authorization"]);
		Assert.Equal(expectedBody, new StreamReader(request.InputStream).ReadToEnd());

		// Substring(7) drops "status=", so the reply echoes the posted text inside a minimal
		// status element.
		byte[] status = Encoding.UTF8.GetBytes("<status><id>1</id><text>" + expectedBody.Substring(7) + "</text></status>");
		next.Result.Response.OutputStream.Write(status, 0, status.Length);
		next.Result.Response.Close();
	}

	[Fact]
	public void ReadsTheStatusesSample()
	{
		// Keeps only the trimmed lines that start with "//", minus those two characters, and joins
		// them into the XML sample.
		string sample = string.Join("\n", File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "twitterRSS.cs.txt"))
			.Select(line => line.Trim()).Where(line => line.StartsWith("//")).Select(line => line.Substring(2)));
		// The sample's user is scrubbed: an id must be a number, and protected is set to tell it from the default.
		sample = sample.Replace("<id></id>", "<id>42</id>").Replace("<screen_name></screen_name>", "<screen_name>homeserver</screen_name>")
			.Replace("<protected>false", "<protected>true");
		statuses read = (statuses)new XmlSerializer(typeof(statuses)).Deserialize(new StringReader(sample));

		Status status = Assert.Single(read.status);
		Assert.Equal("Twitter Client working !", status.text);
		Assert.Equal(1033260120, status.id);
		Assert.Equal("Thu Nov 27 21:26:02 +0000 2008", status.created_at);
		Assert.Equal(42, status.user.id);
		Assert.Equal("homeserver", status.user.screen_name);
		Assert.True(status.user.Protected);
	}
}
