// Stand-in for the NinjaLife game server: bound to 127.0.0.1 on the port of its argument, it answers each
// request with one of the XML pages in pages/ (pages/ID.xml for ?id=ID) and prints what it got:
// the GET parameters, the POST fields, the files' names and sizes. A login (id=2 with the login fields)
// with an empty name or password gets pages/loginfailed.xml, any other the main page with a new session;
// images (clusterup/imageGrab.php) get a blank placeholder PNG.
string port = args.Length > 0 ? args[0] : "8080";
string folder = AppContext.BaseDirectory;
WebApplicationBuilder builder = WebApplication.CreateBuilder ();
builder.Logging.ClearProviders ();
WebApplication app = builder.Build ();

app.Map ("/{**path}", async (HttpContext context) => {
	HttpRequest request = context.Request;
	IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync () : null;
	Console.WriteLine ("request " + request.Path + request.QueryString);
	foreach (var field in form ?? Enumerable.Empty<KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>> ())
		Console.WriteLine ("  post " + field.Key + "=" + field.Value);
	foreach (IFormFile upload in form?.Files ?? Enumerable.Empty<IFormFile> ())
		Console.WriteLine ("  file " + upload.Name + " " + upload.FileName + " " + upload.Length + " bytes");

	if (request.Path == "/clusterup/imageGrab.php")
		return Results.File (Path.Combine (folder, "placeholder.png"), "image/png");
	string page = request.Query["id"].ToString ();
	string session = null;
	if (page == "2" && form != null && form.ContainsKey ("lgn_usr_stpd")) {
		string name = form["lgn_usr_stpd"], password = form["login_password"];
		if (name == string.Empty || password == string.Empty) page = "loginfailed";
		else session = "<session userID=\"" + (1000 + name.Sum (c => c) % 9000) + "\" sessionID=\"" + Guid.NewGuid ().ToString ("N") + "\"/>";
	}
	string file = Path.Combine (folder, "pages", page + ".xml");
	string xml = File.ReadAllText (File.Exists (file) && page.All (char.IsLetterOrDigit) ? file : Path.Combine (folder, "pages", "missing.xml"));
	if (session != null) {
		Console.WriteLine ("  new session " + session);
		xml = xml.Replace ("<page>", "<page>" + session);
	}
	return Results.Content (xml, "text/xml");
});
app.Lifetime.ApplicationStarted.Register (() => Console.WriteLine ("Game server stand-in listening on http://127.0.0.1:" + port + "/"));
app.Run ("http://127.0.0.1:" + port);
