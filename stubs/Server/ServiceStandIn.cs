// Stands in for the maker's web services: catalogue sync (v3SyncWS), accounts (v3TelnonoWS),
// the photo gallery (v3ServiceWS), shares (v3ShareWS), the catalogue's files and the
// connectivity check, answered in the ASMX JSON style ({"d": ...}) on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Server
{
	public class ServiceStandIn
	{
		public record Mail(string To, string Subject, string Body);

		const string kDateFormat = "MM/dd/yy hh:mm:ss.fff tt";
		static readonly string[] kPhotoFields = { "BrandName", "DispenserName", "FasciaColor", "CabColor", "Pattern", "Formula", "Favorite" };
		readonly HttpListener listener = new HttpListener();
		readonly string dataPath = Path.Combine(Path.GetDirectoryName(typeof(ServiceStandIn).Assembly.Location), "data");
		readonly string statePath;
		readonly object gate = new object();
		readonly List<Mail> mails = new List<Mail>();
		readonly List<(string owner, JsonArray shares)> unsent = new List<(string, JsonArray)>();
		readonly Dictionary<string, byte[]> screenshots = new Dictionary<string, byte[]>();
		readonly JsonObject state;

		// stateFolder (optional) keeps accounts, catalogue, gallery and shares across restarts.
		public ServiceStandIn(int port, string stateFolder = null)
		{
			statePath = stateFolder;
			if (statePath != null && File.Exists(Path.Combine(statePath, "state.json")))
			{
				state = JsonNode.Parse(File.ReadAllText(Path.Combine(statePath, "state.json"))).AsObject();
				Directory.CreateDirectory(Path.Combine(statePath, "gallery"));
				foreach (string file in Directory.GetFiles(Path.Combine(statePath, "gallery")))
					screenshots[Path.GetFileName(file)] = File.ReadAllBytes(file);
			}
			else
			{
				state = new JsonObject {
					["Catalogue"] = JsonNode.Parse(File.ReadAllText(Path.Combine(dataPath, "catalogue.json"))),
					["Users"] = JsonNode.Parse(File.ReadAllText(Path.Combine(dataPath, "users.json"))),
					["Gallery"] = new JsonObject(), ["Shares"] = new JsonObject(), ["NextID"] = 1 };
			}
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public IReadOnlyList<Mail> Emails { get { lock (gate) return mails.ToArray(); } }

		public void Start()
		{
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			lock (gate) listener.Close(); // lets an answer under way finish first
		}

		// Changes one field of a catalogue entry (group as in GetMainSync, id the value of its "ID")
		// and moves its LastModified on, so the next sync pulls that entry.
		public void TouchEntry(string group, object id, string field, object value)
		{
			lock (gate)
			{
				string wanted = Convert.ToString(id, CultureInfo.InvariantCulture);
				JsonObject entry = state["Catalogue"][group].AsArray().First(e => e["ID"].ToString() == wanted).AsObject();
				entry[field] = JsonSerializer.SerializeToNode(value);
				DateTime now = DateTime.Now, last;
				now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond);
				if (DateTime.TryParseExact((string)entry["LastModified"], kDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out last) && now <= last)
					now = last.AddMilliseconds(1);
				entry["LastModified"] = now.ToString(kDateFormat, CultureInfo.InvariantCulture);
				Save();
			}
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; } // closed by Stop
				lock (gate)
					if (listener.IsListening) // Stop may have closed it while this request waited
						Handle(context);
			}
		}

		void Handle(HttpListenerContext context)
		{
			string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
			int status = 200;
			string type = "application/json; charset=utf-8";
			byte[] body = new byte[0];
			try
			{
				// Only the text after ".asmx/" picks the web method here, so every service page
				// answers every method, whatever the HTTP verb or Content-Type. A real ASP.NET
				// ASMX script service exposes only its own page's methods. It returns JSON only
				// for requests sent as application/json, and only for POST unless the method
				// allows GET.
				int asmx = path.IndexOf(".asmx/", StringComparison.Ordinal);
				if (path == "/generate_204")
					status = 204;
				else if (asmx >= 0)
				{
					string method = path.Substring(asmx + 6);
					string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
					// An empty or blank body counts here as a call with no parameters. The request
					// fields are then read as null, and the call ends in the 500 fault below
					// rather than a parameter error.
					JsonObject request = text.Trim().Length == 0 ? new JsonObject() : JsonNode.Parse(text).AsObject();
					body = Encoding.UTF8.GetBytes(new JsonObject { ["d"] = Call(method, request) }.ToJsonString());
					if (!method.StartsWith("Get") && method != "VerifyUser")
						Save();
				}
				else if (path.StartsWith("/files/") && File.Exists(Path.Combine(dataPath, path.Substring(1))) && !path.Contains(".."))
				{
					body = File.ReadAllBytes(Path.Combine(dataPath, path.Substring(1)));
					type = path.EndsWith(".pdf") ? "application/pdf" : "image/png";
				}
				else if (path.StartsWith("/gallery/") && screenshots.TryGetValue(path.Substring(9), out body))
					type = "image/png";
				else
				{
					status = 404;
					body = Encoding.UTF8.GetBytes("Not found: " + path);
					type = "text/plain";
				}
			}
			catch (Exception e)
			{
				// an ASMX fault: a missing field shows as "Object reference not set to an instance of an object."
				status = 500;
				body = Encoding.UTF8.GetBytes(new JsonObject { ["Message"] = e.Message, ["StackTrace"] = "", ["ExceptionType"] = e.GetType().FullName }.ToJsonString());
			}
			Console.WriteLine(context.Request.HttpMethod + " " + path + " -> " + status);
			context.Response.StatusCode = status;
			context.Response.ContentType = type;
			if (status != 204)
			{
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
			}
			context.Response.Close();
		}

		JsonNode Call(string method, JsonObject request)
		{
			switch (method)
			{
				case "GetMainSync": return state["Catalogue"].DeepClone();
				case "GetGallery": return Items("Gallery", User(request)).DeepClone();
				case "GetRecentShares": return RecentShares(User(request));
				case "SendImageForGallery": return SendImage(SignedIn(request), request);
				case "UpdateImage": return UpdateImage(SignedIn(request), request["Image"]);
				case "DeleteImage": return DeleteImage(SignedIn(request), request["Image"]);
				case "SendShares": return SendShares(SignedIn(request), request["Shares"].AsArray());
				case "VerifyUser": return VerifyUser(request["UserData"]);
				case "RegisterUser": return RegisterUser(request["User"]);
				case "ResetCredentials": return ResetCredentials(request["UserData"]);
				default: throw new InvalidOperationException("Unknown web method " + method + ".");
			}
		}

		#region accounts
		JsonObject Account(string email)
		{
			return state["Users"].AsArray().Select(u => u.AsObject()).FirstOrDefault(u => string.Equals((string)u["Email"], email, StringComparison.OrdinalIgnoreCase));
		}

		// the account of the request's user header; null for an e-mail with no account
		JsonObject User(JsonObject request)
		{
			JsonNode header = request["UserData"];
			JsonObject account = Account((string)header["Email"]);
			if (account != null && (string)account["Passcode"] != (string)header["Credential"])
				throw new UnauthorizedAccessException("Invalid user credentials.");
			return account;
		}

		JsonObject SignedIn(JsonObject request)
		{
			return User(request) ?? throw new UnauthorizedAccessException("Unknown user.");
		}

		JsonNode VerifyUser(JsonNode login)
		{
			JsonObject account = Account((string)login["Email"]);
			if (account == null || (string)account["Passcode"] != (string)login["credential"])
				return new JsonObject { ["Status"] = "Failure" };
			return new JsonObject { ["Status"] = "Success", ["FirstName"] = (string)account["FirstName"], ["LastName"] = (string)account["LastName"] };
		}

		JsonNode RegisterUser(JsonNode user)
		{
			string first = user["FirstName"].GetValue<string>(), last = user["LastName"].GetValue<string>(), email = user["Email"].GetValue<string>();
			if (Account(email) != null)
				return "User already exists";
			JsonObject account = new JsonObject { ["FirstName"] = first, ["LastName"] = last, ["Email"] = email, ["Passcode"] = NewPasscode() };
			state["Users"].AsArray().Add(account);
			Send(email, "Your passcode", "Hello " + first + ",\n\nwelcome. Your passcode is " + account["Passcode"] + ".");
			return "Sucess";
		}

		JsonNode ResetCredentials(JsonNode login)
		{
			JsonObject account = Account((string)login["Email"]);
			if (account == null)
				return "Failure";
			account["Passcode"] = NewPasscode();
			Send((string)account["Email"], "Your new passcode", "Hello " + account["FirstName"] + ",\n\nyour passcode has been reset. Your new passcode is " + account["Passcode"] + ".");
			return "Success";
		}

		static string NewPasscode()
		{
			return Random.Shared.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
		}
		#endregion

		#region gallery
		JsonArray Items(string kind, JsonObject account)
		{
			if (account == null)
				return new JsonArray();
			string owner = ((string)account["Email"]).ToLowerInvariant();
			return (state[kind][owner] ??= new JsonArray()).AsArray();
		}

		static JsonObject Find(JsonArray items, string field, string value)
		{
			return items.Select(e => e.AsObject()).FirstOrDefault(e => (string)e[field] == value);
		}

		JsonNode SendImage(JsonObject account, JsonObject request)
		{
			JsonNode image = request["Image"];
			byte[] png = Convert.FromBase64String((string)request["Data"]["GalleryImage"]);
			if (png.Length < 8 || png[0] != 0x89 || png[1] != (byte)'P')
				throw new InvalidDataException("GalleryImage is not a PNG image.");
			JsonArray gallery = Items("Gallery", account);
			string uniquePhotoID = image["UniquePhotoID"].GetValue<string>();
			JsonObject photo = Find(gallery, "UniquePhotoID", uniquePhotoID);
			if (photo == null)
			{
				string uniqueID = Guid.NewGuid().ToString("N");
				photo = new JsonObject { ["ID"] = NextID(), ["UniquePhotoID"] = uniquePhotoID, ["UniqueID"] = uniqueID,
					["ScreenshotUrl"] = "http://gallery.example/gallery/" + uniqueID + ".png" };
				foreach (string field in kPhotoFields)
					photo[field] = field == "Favorite" ? (JsonNode)false : "";
				photo["DateTimeCreated"] = (string)image["DateTimeCreated"] ?? DateTime.Now.ToString(kDateFormat, CultureInfo.InvariantCulture);
				photo["Region"] = "Global";
				photo["SentToServer"] = true;
				gallery.Add(photo);
			}
			CopyPhotoFields(image, photo);
			string file = photo["UniqueID"] + ".png";
			screenshots[file] = png;
			if (statePath != null)
			{
				Directory.CreateDirectory(Path.Combine(statePath, "gallery"));
				File.WriteAllBytes(Path.Combine(statePath, "gallery", file), png);
			}
			SendWaitingShares();
			return photo.DeepClone();
		}

		static void CopyPhotoFields(JsonNode from, JsonObject to)
		{
			foreach (string field in kPhotoFields)
				if (from[field] != null)
					to[field] = from[field].DeepClone();
		}

		JsonNode UpdateImage(JsonObject account, JsonNode image)
		{
			JsonObject photo = Find(Items("Gallery", account), "UniquePhotoID", (string)image["UniquePhotoID"]);
			if (photo == null)
				return "Failure";
			CopyPhotoFields(image, photo);
			return "Success";
		}

		JsonNode DeleteImage(JsonObject account, JsonNode image)
		{
			JsonArray gallery = Items("Gallery", account);
			JsonObject photo = Find(gallery, "UniquePhotoID", (string)image["UniquePhotoID"]);
			if (photo == null)
				return "Failure";
			gallery.Remove(photo);
			string file = photo["UniqueID"] + ".png";
			screenshots.Remove(file);
			if (statePath != null)
				File.Delete(Path.Combine(statePath, "gallery", file));
			return "Success";
		}
		#endregion

		#region shares
		// a photo share links the screenshot of that photo in its owner's gallery
		string PhotoUrl(string owner, JsonNode share)
		{
			JsonArray gallery = (state["Gallery"][owner] ?? new JsonArray()).AsArray();
			JsonObject photo = Find(gallery, "UniquePhotoID", (string)share["UniquePhotoID"]);
			return (string)(photo != null ? photo["ScreenshotUrl"] : share["PhotoUrl"]) ?? "";
		}

		JsonNode RecentShares(JsonObject account)
		{
			JsonArray shares = Items("Shares", account).DeepClone().AsArray();
			foreach (JsonNode share in shares)
			{
				foreach (string field in new[] { "PDFUrl", "UniquePhotoID", "PhotoUrl" })
					share[field] ??= "";
				if ((string)share["UniquePhotoID"] != "")
					share["PhotoUrl"] = PhotoUrl(((string)account["Email"]).ToLowerInvariant(), share);
			}
			return shares;
		}

		JsonNode SendShares(JsonObject account, JsonArray shares)
		{
			JsonArray recorded = Items("Shares", account);
			foreach (JsonNode share in shares)
			{
				JsonObject entry = share.DeepClone().AsObject();
				JsonObject earlier = Find(recorded, "UniqueShareID", (string)entry["UniqueShareID"]);
				entry["ID"] = earlier != null ? earlier["ID"].GetValue<int>() : NextID();
				entry["SentToServer"] = true;
				if (earlier != null)
					recorded.Remove(earlier);
				recorded.Add(entry);
			}
			if (shares.Count > 0)
				unsent.Add((((string)account["Email"]).ToLowerInvariant(), shares.DeepClone().AsArray()));
			SendWaitingShares();
			return "Success";
		}

		// e-mails each recipient once every shared photo has reached the gallery
		void SendWaitingShares()
		{
			foreach (var (owner, shares) in unsent.ToArray())
			{
				List<string> sheets = new List<string>(), photos = new List<string>();
				foreach (JsonNode share in shares)
				{
					if (!string.IsNullOrEmpty((string)share["PDFUrl"]))
						sheets.Add((string)share["PDFUrl"]);
					else
						photos.Add(PhotoUrl(owner, share));
				}
				if (photos.Contains(""))
					continue;
				unsent.RemoveAll(u => u.shares == shares);
				JsonNode first = shares[0];
				string sender = (first["SenderFirstName"] + " " + first["SenderLastName"]).Trim();
				JsonArray emails = first["Email"].AsArray(), firstNames = first["FirstName"].AsArray();
				for (int i = 0; i < emails.Count; i++)
				{
					StringBuilder body = new StringBuilder("Hello " + firstNames[i] + ",\n\n" + sender + " (" + first["SenderEmail"] + ") shared with you:\n");
					foreach (string url in sheets)
						body.Append("Sell sheet: " + url + "\n");
					foreach (string url in photos)
						body.Append("Photo: " + url + "\n");
					if (!string.IsNullOrEmpty((string)first["Notes"]))
						body.Append("\n" + first["Notes"] + "\n");
					Send((string)emails[i], sender + " shared with you", body.ToString());
				}
			}
		}
		#endregion

		int NextID()
		{
			int id = state["NextID"].GetValue<int>();
			state["NextID"] = id + 1;
			return id;
		}

		void Send(string to, string subject, string body)
		{
			mails.Add(new Mail(to, subject, body));
			Console.WriteLine("--- e-mail to " + to + ": " + subject + "\n" + body + "\n---");
		}

		void Save()
		{
			if (statePath != null)
			{
				Directory.CreateDirectory(statePath);
				File.WriteAllText(Path.Combine(statePath, "state.json"), state.ToJsonString());
			}
		}
	}

	public static class Program
	{
		// dotnet run --project stubs/Server -- [port] [state folder]
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
			new ServiceStandIn(port, args.Length > 1 ? args[1] : null).Start();
			Console.WriteLine("Web-service stand-in listening on http://127.0.0.1:" + port + "/");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
