// Stand-in for Twitter's statuses/update.xml, which can't be reached from here. One account, given on the
// command line: dotnet run --project stubs/TwitterServer -- PORT USERNAME PASSWORD
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace TwitterServer
{
	class Program
	{
		static void Main(string[] args)
		{
			string username = args[1];
			string authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + args[2]));
			// Status ids restart at 1 on each run and the user id is always 1, unlike Twitter,
			// which assigns its own ids to both.
			int lastId = 0;

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
			listener.Start();
			Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + "/statuses/update.xml");

			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				HttpListenerRequest request = context.Request;
				HttpListenerResponse response = context.Response;

				if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/statuses/update.xml")
					response.StatusCode = 404;
				else if (request.Headers["Authorization"] != authorization)
					response.StatusCode = 401;
				else
				{
					string text = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd())["status"];
					XElement status = new XElement("status",
						new XElement("created_at", DateTime.UtcNow.ToString("ddd MMM dd HH:mm:ss +0000 yyyy", CultureInfo.InvariantCulture)),
						new XElement("id", ++lastId),
						new XElement("text", text),
						new XElement("source", "web"),
						new XElement("truncated", false),
						new XElement("in_reply_to_status_id", ""),
						new XElement("in_reply_to_user_id", ""),
						new XElement("favorited", false),
						new XElement("in_reply_to_screen_name", ""),
						new XElement("user",
							new XElement("id", 1),
							new XElement("name", username),
							new XElement("screen_name", username),
							new XElement("protected", false),
							new XElement("followers_count", 0)));
					Console.WriteLine("@" + username + ": " + text);
					byte[] body = Encoding.UTF8.GetBytes(status.ToString());
					response.ContentType = "text/xml";
					response.OutputStream.Write(body, 0, body.Length);
				}
				response.Close();
			}
		}
	}
}
