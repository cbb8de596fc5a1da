// Plain stand-in for the Zodiac Pro server, which is a whole back end (licences, billing,
// sign-in, live alerts to staff devices) and is not rebuilt here. It answers only the form posts
// of the client's start-up, in the XML shapes the client reads, so that start-up runs to its end:
// the connection check, the bulletin board, and the two licence checks. A licence server's
// stand-in always refuses, so the client lands on its No Licence page. Every other endpoint is
// outside the stand-in. Start it with: dotnet run --project stubs/ZodiacServer --urls http://127.0.0.1:5080
using System.Xml.Linq;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();

IResult Xml(XElement xResponse) => Results.Content(xResponse.ToString(SaveOptions.DisableFormatting), "text/xml");

// No licence is held by anyone here: no key, setting or input makes these answer success.
XElement NoLicense() => new XElement("Response",
    new XElement("Return", "NoLicense"),
    new XElement("Message", "No licence is held for this machine."));

app.MapPost("/Helpers/InternetConnected", () => Results.Ok());

app.MapPost("/Clients/BulletinBoardClientGet", () =>
{
    IConfigurationSection board = app.Configuration.GetSection("BulletinBoard");

    return Xml(new XElement("Response",
        new XElement("Return", "success"),
        new XElement("Message"),
        new XElement("DocumentElement",
            new XElement("tblBulletinBoards",
                new XElement("colVersion", board["Version"]),
                new XElement("colMessage", board["Message"]),
                new XElement("colBackgroundColor", board["BackgroundColor"]),
                new XElement("colTextColor", board["TextColor"]),
                new XElement("colModal", board.GetValue<bool>("Modal").ToString().ToLowerInvariant()),
                new XElement("colShowUpdate", board.GetValue<bool>("ShowUpdate").ToString().ToLowerInvariant())))));
});

app.MapPost("/License/LicenseStatusB", () => Xml(NoLicense()));

app.MapPost("/License/LicenseStatus", () => Xml(NoLicense()));

app.Run();
